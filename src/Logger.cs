/*
 * Logger: the program's trace lines, written to the trace listeners (none by default).
 */
public static class Logger
{
    public static void Trace(string text)
    {
        System.Diagnostics.Trace.WriteLine(text);
    }
}
