using System;

/// <summary>
/// A scheduled visit, identified by its shift and its date.
/// </summary>
public interface IVisit
{
    Common.Shift GetShift();
    DateTime GetDate();
    bool Warning { get; set; } // to mark schedule shift object with warning about visit absense
}
