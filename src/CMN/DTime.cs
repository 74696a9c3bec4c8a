using System;
using System.Globalization;

/// <summary>
/// A date and time value that may be absent (a null DTime), with the formatting helpers the
/// program prints dates and times with.
/// </summary>
public class DTime
{
    private DateTime value_;

    public DTime(DateTime value)
    {
        value_ = value;
    }

    public DateTime Value { get { return value_; } }
    public DateTime Date { get { return value_; } }

    public static DTime Now { get { return new DTime(DateTime.Now); } }
    public static DTime Today { get { return new DTime(DateTime.Today); } }

    public static readonly string[] WeekDayNames3 = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
    public static readonly string[] Months = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;

    public static string ToMMddyyyy(DateTime d, string sep)
    {
        return d.ToString("MM'" + sep + "'dd'" + sep + "'yyyy", CultureInfo.InvariantCulture);
    }

    public static string ToMMddyyyy(DTime d, string sep)
    {
        return d == null ? "" : ToMMddyyyy(d.Value, sep);
    }

    public static string ToMMddyyyyHHmmSS(DTime d, string sep)
    {
        return d == null ? "" : ToMMddyyyy(d.Value, sep) + d.Value.ToString(" HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Parses month, day and year separated by sep; null when the text is not such a date.
    /// </summary>
    public static DTime fromMMddyyyy(string s, string sep)
    {
        DateTime d;
        if (s != null && DateTime.TryParseExact(s.Trim(), new string[] { "M'" + sep + "'d'" + sep + "'yyyy", "M'" + sep + "'d'" + sep + "'yy" },
            CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            return new DTime(d);
        return null;
    }

    /// <summary>
    /// Hours and minutes of a length of time, as "h:mm".
    /// </summary>
    public static string ToTime(TimeSpan t)
    {
        return string.Format("{0}:{1:00}", (int)t.TotalHours, t.Minutes);
    }

    public static string ToPM_AM_Time(TimeSpan t)
    {
        return DateTime.Today.Add(t).ToString("h:mm tt", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Whole years from the birth date to the date; 0 without a birth date.
    /// </summary>
    public static int AgeOn(DateTime date, DTime birth)
    {
        if (birth == null) return 0;
        int age = date.Year - birth.Date.Year;
        if (date.Date < birth.Date.Date.AddYears(age)) age--;
        return age;
    }

    public static bool IsBetween(DateTime date, DateTime from, DateTime to)
    {
        return date.Date >= from.Date && date.Date <= to.Date;
    }

    public static bool IsBetween(DateTime date, DTime from, DTime to)
    {
        return (from == null || date.Date >= from.Date.Date) && (to == null || date.Date <= to.Date.Date);
    }

    public static bool HasIntersection(DateTime from1, DateTime to1, DateTime from2, DateTime to2)
    {
        return from1.Date <= to2.Date && from2.Date <= to1.Date;
    }

    public static string IntervalText(DateTime from, DateTime to)
    {
        return ToMMddyyyy(from, "/") + " - " + ToMMddyyyy(to, "/");
    }

    public static string IntervalTextEx(DateTime from, DateTime to)
    {
        return from.Date == to.Date ? ToMMddyyyy(from, "/") : IntervalText(from, to);
    }

    public override string ToString()
    {
        return ToMMddyyyy(this, "/");
    }
}

namespace CMN
{
    /// <summary>
    /// DTime as the CMN library's files name it.
    /// </summary>
    public class DTime : global::DTime
    {
        public DTime(System.DateTime value) : base(value) { }
    }
}

namespace Utils
{
    /// <summary>
    /// DTime as the Utils library's files name it.
    /// </summary>
    public class DTime : global::DTime
    {
        public DTime(System.DateTime value) : base(value) { }
    }
}
