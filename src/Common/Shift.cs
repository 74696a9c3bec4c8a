/*
 * Common: the billing steps (15 minutes, 30 minutes, an hour, a day), a visit's shift (a start
 * time and a length in steps) and a named address for maps and distances.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    public class StepType
    {
        public enum Type
        {
            To15min = 0,
            To30min = 1,
            Hour = 2,
            Day = 3
        }

        public TimeSpan Time { get; private set; }

        public static readonly Dictionary<Type, StepType> Steps = new Dictionary<Type, StepType>
        {
            { Type.To15min, new StepType { Time = TimeSpan.FromMinutes(15) } },
            { Type.To30min, new StepType { Time = TimeSpan.FromMinutes(30) } },
            { Type.Hour, new StepType { Time = TimeSpan.FromHours(1) } },
            { Type.Day, new StepType { Time = TimeSpan.FromDays(1) } },
        };
    }

    public class Shift
    {
        public StepType.Type Step;
        public TimeSpan StartTime;
        public uint Length;
        public uint SpecStep = 0;

        public Shift(StepType.Type step, TimeSpan start, uint len)
        {
            Step = step;
            StartTime = start;
            Length = len;
        }

        public Shift(Shift s) : this(s.Step, s.StartTime, s.Length)
        {
            SpecStep = s.SpecStep;
        }

        public Shift Copy { get { return new Shift(this); } }

        public TimeSpan EndTime
        {
            get { return StartTime + new TimeSpan(StepType.Steps[Step].Time.Ticks * Length); }
        }

        public string IntervalInfo
        {
            get { return DTime.ToPM_AM_Time(StartTime) + " - " + DTime.ToPM_AM_Time(EndTime); }
        }

        /// <summary>
        /// Two shifts with the same Info are the same shift.
        /// </summary>
        public string Info
        {
            get { return string.Format("{0}:{1}:{2}", Step, StartTime, Length); }
        }

        /// <summary>
        /// True when the two shifts overlap in time.
        /// </summary>
        public static bool Conflicted(Shift a, Shift b)
        {
            return a.StartTime < b.EndTime && b.StartTime < a.EndTime;
        }
    }

    public class MapAddress
    {
        public string Name;
        public string Address;

        public MapAddress(string name, string address)
        {
            Name = name;
            Address = address;
        }
    }
}
