/*
 * ProgressNote: a dated note on a client (progress_notes) with two groups of check boxes: the
 * focus of the note and the visit type.
 */
using System;
using System.Data;
using Sql;

public class ProgressNote : IdObject<ProgressNote>
{
    public static string[] FocusMembers = { "f_health", "f_behavior", "f_social", "f_nutrition", "f_other" };
    public static string[] FocusTitles = { "Health", "Behavior", "Social", "Nutrition", "Other" };
    public static string[] VisitTypeMembers = { "v_center", "v_home", "v_phone" };
    public static string[] VisitTypeTitles = { "Center", "Home", "Phone" };

    protected override string DBTable()
    {
        return "progress_notes";
    }

    public ProgressNote() { }

    public ProgressNote(uint client, DateTime date)
    {
        set("client", client);
        set("date", new DTime(date));
        set("note", "");
        foreach (string m in FocusMembers) set(m, 0);
        foreach (string m in VisitTypeMembers) set(m, 0);
    }

    public uint ClientId { get { return getUInt("client"); } }
    public DTime Date { get { return getDate("date"); } }
    public string Note { get { return getString("note"); } }

    /// <summary>
    /// The notes of a client, newest first.
    /// </summary>
    public static bool Load(IDbConnection conn, uint client, List_t list)
    {
        return LoadList(SqlMacros.QueryCommand("select * from progress_notes where client = @c order by date desc, id desc", conn).With("@c", client), list);
    }
}
