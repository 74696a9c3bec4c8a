/*
 * Maps class keys to strings alongside a default style; unknown keys yield "" and Clear resets
 * both.
 */
using System.Collections.Generic;

public class ReportData
{
    private Dictionary<string, string>      classes_ = new Dictionary<string, string>();
    public string       DefaultStyle = "";
    
    public string GetClass(string c)
    {
        return classes_.ContainsKey(c) ? classes_[c] : "";
    }

    public void          Clear()
    {
        classes_.Clear();
        DefaultStyle = "";
    }
}
