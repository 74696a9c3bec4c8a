/*
 * Keeps a static cache of member_versions rows keyed by client, then year, then code, and a dialog
 * for choosing a report date range and note text. Load clears the cache and refills it from the
 * table through Add, and Get then reads from it; Remove and Add change it in place. The dialog
 * checks the chosen range against the Intervals list before it closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CMN;
using System.Data;

/// <summary>
/// название версии на определенную дату
/// </summary>
public class MemberVersion : Sql.IdObject<MemberVersion>
{
    /// <summary>
    /// Each property reads its column from the loaded row; ClientId, Year and Code are the three
    /// cache keys used by Add, Get and Remove.
    /// </summary>
    public string Code { get { return getString("code"); } }
    public DTime Date { get { return getDate("date"); } }
    public string Text { get { return getString("text"); } }
    public uint Year { get { return getUInt("year"); } }
    public uint ClientId { get { return getUInt("client"); } }

    public static void Remove(MemberVersion mv)
    {
        // Does nothing when any key level is missing, and leaves empty client and year
        // dictionaries behind after removing the last code.
        if (versions_.ContainsKey(mv.ClientId) && versions_[mv.ClientId].ContainsKey(mv.Year) && versions_[mv.ClientId][mv.Year].ContainsKey(mv.Code))
        {
            versions_[mv.ClientId][mv.Year].Remove(mv.Code);
        }
    }
    //
    public static void Add(MemberVersion mv)
    {
        // Creates missing levels on demand; when the code already exists for that client and year,
        // the first entry stays and the new one is dropped.
        if (!versions_.ContainsKey(mv.ClientId)) versions_[mv.ClientId] = new YearDict_t();
        if (!versions_[mv.ClientId].ContainsKey(mv.Year)) versions_[mv.ClientId][mv.Year] = new CodeDict_t();
        if (!versions_[mv.ClientId][mv.Year].ContainsKey(mv.Code)) versions_[mv.ClientId][mv.Year][mv.Code] = mv;
    }
    //
    public static MemberVersion Get(uint client, uint year, string code)
    {
        // Returns null as soon as the client, the year or the code is missing.
        YearDict_t yd = versions_.ContainsKey(client) ? versions_[client] : null;
        if (yd != null)
        {
            CodeDict_t cd = yd.ContainsKey(year) ? yd[year] : null;
            if (cd != null)
            {
                return cd.ContainsKey(code) ? cd[code] : null;
            }
        }
        return null;
    }

    /// <summary>
    /// читаем
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    public override bool Read(System.Data.IDataReader r)
    {
        return ReadAllMembers(r);
    }
    /// <summary>
    /// члены объекта
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="tran"></param>
    /// <returns></returns>
    public override bool InitMembers(System.Data.IDbConnection conn, System.Data.IDbTransaction tran)
    {
        return true;
    }
    /// <summary>
    /// таблица объекта
    /// </summary>
    /// <returns></returns>
    protected override string DBTable() { return "member_versions"; }

    //
    public static bool Load(IDbConnection conn)
    {
        versions_.Clear();
        //
        List_t res = new List_t();
        // The select has no order by, so rows arrive in whatever order the database returns them;
        // the result of LoadList is returned even though the loop still caches every row that
        // reached res.
        bool ld = LoadList(SqlMacros.QueryCommand("select * from member_versions", conn, null), res);
        //
        foreach (MemberVersion mv in res)
        {
            //версия
            Add(mv);
            //специализированное исправление - МВ для доктора из N5781
            if ((mv.Id == 0) && (mv.Code == "F5588"))
            {
                // The extra CP entry copies client, date and year from the matched row, and its
                // text only when an MV entry for that client and year is already cached, which
                // holds only if that row came earlier in res.
                MemberVersion cmv = new MemberVersion();
                cmv.@set("client", mv.ClientId);
                cmv.@set("code", "CP");
                cmv.@set("date", mv.Date);
                cmv.@set("year", mv.Year);
                MemberVersion origmv = MemberVersion.Get(mv.ClientId, mv.Year, "MV");
                if (origmv != null)  cmv.@set("text", origmv.Text);
                Add(cmv);
            }
        }
        return ld;
    }

    //
    private static ClientDict_t versions_ = new ClientDict_t();
    /// <summary>
    /// Nested dictionary types for the cache: client id, then year, then code, then the version.
    /// </summary>
    public class CodeDict_t : Dictionary<string, MemberVersion> { }
    public class YearDict_t : Dictionary<uint, CodeDict_t> { }
    public class ClientDict_t : Dictionary<uint, YearDict_t> { }
}

//
public partial class ReportNoteForm : Form
{
    /// <summary>
    /// Pairs of existing report dates, where i[0] starts and i[1] ends an interval, checked for
    /// overlap when Ok is pressed.
    /// </summary>
    private List<DateTime[]> intervals_ = new List<DateTime[]>(); //interval list with report
    public List<DateTime[]> Intervals { get { return intervals_; } }

    

    //
    public ReportNoteForm()
    {
        InitializeComponent();
    }

    //
    public string Text
    {
        // Hides the form's own Text, so callers holding a ReportNoteForm read and write the note
        // box te rather than the caption.
        get { return te.Text; }
        set { te.Text = value; }
    }

    //
    public DateTime From
    {
        // The time part is dropped on both read and write, so ranges compare by day.
        get { return dtpFrom.Value.Date; }
        set { dtpFrom.Value = value.Date; }
    }

    //
    public DateTime To
    {
        get { return dtpTo.Value.Date; }
        set { dtpTo.Value = value.Date; }
    }

    //
    private void dtpFrom_ValueChanged(object sender, EventArgs e)
    {
        // Both pickers raise this handler, so To never ends before From: with From on the 10th,
        // choosing the 5th as To resets To to the 10th.
        if (To.Date < From) To = From;
    }

    //
    private void ReportNoteForm_Load(object sender, EventArgs e)
    {


    }

    //ok
    private void button1_Click(object sender, EventArgs e)
    {
        // Collects every stored interval that overlaps From..To and lists them in a Yes/No prompt;
        // Yes closes with OK, No leaves the dialog open, and with no overlap it closes with OK at
        // once.
        List<DateTime[]> intervals = new List<DateTime[]>();
        List<string> ints = new List<string>();

        foreach (DateTime[] i in intervals_)
        {
            if (DTime.HasIntersection(From, To, i[0], i[1]))
            {
                intervals.Add(i);
                ints.Add(DTime.IntervalTextEx(i[0], i[1]));
            }
        }
        if (intervals.Count > 0)
        {
            DialogResult res = MessageBox.Show("There are exists report for few dates. Overwrite them?: \n" + string.Join("\n", ints.ToArray()), "", MessageBoxButtons.YesNo);
            if (res == DialogResult.Yes)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                //do nothing
            }
        }
        else
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
           
    }
}
