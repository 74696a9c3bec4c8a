/*
 * CMN.Record: a set of named values that is not a table row, as the native document editor fills it.
 */
using System;
using System.Collections.Generic;

namespace CMN
{
    public class Record : Dictionary<string, object>
    {
        public Record() : base(StringComparer.OrdinalIgnoreCase) { }
    }
}
