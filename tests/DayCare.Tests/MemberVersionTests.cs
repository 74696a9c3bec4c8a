/*
 * Tests the member versions grid. Its rows are the clients of the chosen case manager, its columns
 * are the name plus one column per year and code, and each cell shows a record's date and text.
 * Private fields and the private Edit method are reached by reflection. The record dialog that
 * Edit opens is answered beforehand through NotebookTests.Answer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SELRABEX;
using Xunit;

[Collection("db")]
public class MemberVersionTests
{
    // Case manager 1 has Adams (active) and Brown (discharged); Clark belongs to manager 2.
    static readonly int Y = DateTime.Now.Year;
    /// <summary>
    /// The years follow the current year so the rows fall inside the form's year columns. The
    /// string is built once, when the type is initialized.
    /// </summary>
    static readonly string Data = @"
insert into case_managers(id,name) values (1,'Mary Case'),(2,'Zed Other');
insert into clients(id,firstName,lastName,medicaid,casemanager,group_1) values
 (1,'Ann','Adams','M1',1,1),(2,'Bob','Brown','M2',1,1),(3,'Cid','Clark','M3',2,1);
insert into client_enroll(client,value,date) values (1,1,'2015-01-05'),(2,1,'2015-01-05'),(2,0,'2016-06-30'),(3,1,'2015-01-05');
insert into member_versions(client,year,code,date,text) values
 (1," + Y + ",'CP','" + Y + "-03-02','v1'),(2," + (Y - 1) + ",'MV','" + (Y - 1) + "-05-06','old'),(3," + Y + ",'MV','" + Y + "-01-01','x');";

    static T Field<T>(object o, string name)
    {
        // GetField returns null for an unknown name, so a renamed field fails here with a
        // NullReferenceException.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static MemberVersionsForm Open()
    {
        TestDisplay.Ensure();
        MemberVersionsForm f = new MemberVersionsForm();
        f.Show();
        return f;
    }

    static string Cell(DataGridView gv, int row, int year, string code)
    {
        // Cell columns are named c_, the year, an underscore and the code. A cell with no record
        // holds an empty string.
        return (string)gv.Rows[row].Cells["c_" + year + "_" + code].Value;
    }

    static int Row(DataGridView gv, uint client)
    {
        // Finds a row by the client in its Tag, so the test does not depend on row order.
        return gv.Rows.Cast<DataGridViewRow>().First(r => ((Client)r.Tag).Id == client).Index;
    }

    [Fact]
    public void ManagerListsItsClientsAgainstYearAndCodeColumns()
    {
        TestDb.Reset(Data);
        MemberVersionsForm f = Open();
        try
        {
            DataGridView gv = Field<DataGridView>(f, "gvTable");
            Assert.Equal("Mary Case", Field<ComboBox>(f, "cobManagers").Text);
            // One name column plus three years times three codes gives 10.
            Assert.Equal(1 + 3 * 3, gv.Columns.Count);
            // Only client 1 shows, because client 2 was discharged and client 3 belongs to manager
            // 2.
            Assert.Equal(new[] { "Adams, Ann" }, gv.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["cName"].Value));
            Assert.Equal("03/02/" + Y + "-v1", Cell(gv, 0, Y, "CP"));
            Assert.Equal("", Cell(gv, 0, Y, "MV"));

            Field<CheckBox>(f, "chkInactive").Checked = true;
            Assert.Equal(new[] { "Adams, Ann", "Brown, Bob" }, gv.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["cName"].Value).OrderBy(n => n));
            Assert.Equal("05/06/" + (Y - 1) + "-old", Cell(gv, Row(gv, 2), Y - 1, "MV"));

            // the printout: a title row, the headers and the grid's rows, without the year Y-2
            PrintVersion1.Document rep = (PrintVersion1.Document)Activator.CreateInstance(
                typeof(MemberVersionsForm).GetNestedType("Report", BindingFlags.NonPublic), gv, "Mary Case");
            // Report is a private nested type, so it is built through Activator with the grid and
            // the manager's name.
            rep.Create();
            Assert.Single(rep.Pages);
            // The rows are a title row and a header row plus two client rows. The columns are the
            // name, three codes for each of the two years kept, and one more: 1 + 6 + 1 = 8.
            Assert.Equal(2 + 2, rep.Pages[0].Table.Rows.Count);
            Assert.Equal(1 + 2 * 3 + 1, rep.Pages[0].Table.Columns.Count);
        }
        finally
        {
            f.Close();
        }
    }

    // Answers the record dialog Edit opens: OK with the text, or Delete when text is null.
    static void Answer(string text)
    {
        // Must be registered before Edit runs, because the dialog is modal and Edit does not
        // return until it closes.
        NotebookTests.Answer<MemberVersionRecordForm>(dlg =>
        {
            if (text == null)
            {
                // Abort is the result that asks Edit to delete the record.
                dlg.DialogResult = DialogResult.Abort;
                dlg.Close();
                return;
            }
            Field<TextBox>(dlg, "teText").Text = text;
            ((Button)dlg.AcceptButton).PerformClick();
        });
    }

    [Fact]
    public void DialogAddsChangesAndDeletesARecordInTheCellAndTheDatabase()
    {
        TestDb.Reset(Data);
        MemberVersionsForm f = Open();
        try
        {
            DataGridView gv = Field<DataGridView>(f, "gvTable");
            MethodInfo edit = typeof(MemberVersionsForm).GetMethod("Edit", BindingFlags.NonPublic | BindingFlags.Instance);
            int mv = gv.Columns["c_" + Y + "_MV"].Index, cp = gv.Columns["c_" + Y + "_CP"].Index;

            Answer("new");
            // Client 1 has no MV record this year, so Edit creates one dated today.
            edit.Invoke(f, new object[] { 0, mv });
            Assert.Equal(DateTime.Today.ToString("MM/dd/yyyy") + "-new", Cell(gv, 0, Y, "MV"));
            Assert.Equal("new", TestDb.Scalar("select text from member_versions where client=1 and code='MV'"));

            Answer("v2");
            // The existing CP record keeps its date, and only its text changes.
            edit.Invoke(f, new object[] { 0, cp });
            Assert.Equal("03/02/" + Y + "-v2", Cell(gv, 0, Y, "CP"));
            Assert.Equal("v2", TestDb.Scalar("select text from member_versions where client=1 and code='CP'"));

            Answer(null);
            // Deleting clears the cell and removes the row, and MemberVersion.Get then returns
            // null.
            edit.Invoke(f, new object[] { 0, cp });
            Assert.Equal("", Cell(gv, 0, Y, "CP"));
            Assert.Null(TestDb.Scalar("select text from member_versions where client=1 and code='CP'"));
            Assert.Null(MemberVersion.Get(1, (uint)Y, "CP"));
            // the table shows what is left when it is built anew
            Field<CheckBox>(f, "chkInactive").Checked = true;
            Assert.Equal("", Cell(gv, Row(gv, 1), Y, "CP"));
        }
        finally
        {
            f.Close();
        }
    }
}
