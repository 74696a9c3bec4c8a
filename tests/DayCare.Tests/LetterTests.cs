/*
 * Checks that a letter is created for a client, saved with its fields and visit links, loaded
 * back, and edited through the CCNF editor. Each test starts from TestDb.Reset with the data
 * below. Letter.Create picks the letter kind, or none, from the client's program and the letter
 * date. Save reports a failure through its error string.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[Collection("db")]
public class LetterTests
{
    // Ann is in a CCNF provider's program, Bob in a day care's, Cid in an SA's; Ann has two
    // cancelled visits without a letter.
    const string Data = @"
insert into medicaid_providers(id,alias,provider_id,name,city,type) values (1,'CCNF1','111','Sunrise','Macon',6),(2,'DC1','222','Oaks','Athens',7),(3,'SA1','333','Pines','Rome',4);
insert into clients(id,firstName,lastName,ssn,medicaid) values (1,'Ann','Able','1','M1'),(2,'Bob','Baker','2','M2'),(3,'Cid','Cole','3','M3');
insert into client_enroll(client,value,date) values (1,1,'2026-01-05'),(2,1,'2026-01-05'),(3,1,'2026-01-05');
insert into client_programs(client,program,date) values (1,1,'2026-01-05'),(2,2,'2026-01-05'),(3,3,'2026-01-05');
insert into selrabex_visits(id,date,client,status) values (1,'2026-12-01',1,4),(2,'2026-12-02',1,4);
insert into comments(type,name) values (1,'Refused. '),(2,'Assessed');
";

    [Fact]
    public void ACcnfLetterIsCreatedSavedAndLoadedWithItsVisits()
    {
        IDbConnection conn = TestDb.Reset(Data);
        Letter l = Letter.Create(Client.Get(1), new DateTime(2026, 12, 18), false);
        Assert.Equal(Letter.Types.CCNF, l.Type);
        Assert.Equal(1, l.CCNF.Version);
        l.CCNF.set("comment", "Refused. ");
        l.CCNF.set("c_checks", "AF");
        SELRABEXVisit.List_t free = new SELRABEXVisit.List_t();
        // Fills free with client 1's cancelled visits that have no letter yet. Both visits have
        // status 4; the one with id 1 becomes this letter's context.
        SELRABEXVisit.CancelledWithoutLetter(conn, 1, free);
        l.AddContext(new Letter.Context(free.First(v => v.Id == 1)));
        string err = "";
        // Save returns false and fills err when it fails, so err is the assertion message that
        // says why.
        Assert.True(l.Save(conn, ref err), err);

        Letter.List_t list = new Letter.List_t();
        Assert.True(Letter.Load(conn, 1, list));
        Letter back = list.Single();
        Assert.Equal("Refused. ", back.GetInfo.Remark);
        Assert.Equal("AF", back.CCNF.getString("c_checks"));
        Assert.Equal(new DateTime(2026, 12, 18), back.Date);
        Assert.Equal("selrabex1", back.ContextList.Single().UID);

        // unlinking the visit and saving again frees it
        back.RemoveContext(back.ContextList[0]);
        // Saving after RemoveContext writes the unlink, and the visit's letter column goes back to
        // NULL. The ccnf table still has one row, so the second save changed the letter in place.
        Assert.True(back.Save(conn, ref err), err);
        Assert.Equal(DBNull.Value, TestDb.Scalar("select letter from selrabex_visits where id = 1"));
        Assert.Equal(1L, Convert.ToInt64(TestDb.Scalar("select count(*) from ccnf")));
        // the visit goes to another letter; saving this one again leaves it there
        Letter other = Letter.Create(Client.Get(1), new DateTime(2026, 12, 19), false);
        other.AddContext(new Letter.Context(free.First(v => v.Id == 1)));
        Assert.True(other.Save(conn, ref err), err);
        // Saving back again, now with no contexts, must not clear a link that another letter
        // holds, so the visit keeps other's id.
        Assert.True(back.Save(conn, ref err), err);
        Assert.Equal((long)other.Id, Convert.ToInt64(TestDb.Scalar("select letter from selrabex_visits where id = 1")));
    }

    [Fact]
    public void TheProviderOfTheProgramChoosesTheLetter()
    {
        TestDb.Reset(Data);
        // Client 2 gets an MIF letter of type FYI, and its member field is written as last name,
        // comma, first name.
        Letter mif = Letter.Create(Client.Get(2), new DateTime(2026, 12, 18), true);
        Assert.Equal(Letter.Types.MIF, mif.Type);
        Assert.Equal(MIF.Types.FYI, mif.MIF.Type);
        Assert.Equal("Baker, Bob", mif.MIF.getString("member"));
        // Create returns null for client 3, whose program differs, and for client 1 at a date
        // before that client's enrollment.
        Assert.Null(Letter.Create(Client.Get(3), new DateTime(2026, 12, 18), false));
        Assert.Null(Letter.Create(Client.Get(1), new DateTime(2025, 12, 18), false));
    }

    [Fact]
    public void NativeValuesWithoutAColumnAreKeptInTheData()
    {
        IDbConnection conn = TestDb.Reset(Data);
        Letter l = Letter.Create(Client.Get(1), new DateTime(2026, 12, 18), false);
        CMN.Record r = new CMN.Record();
        // Exporting fills a native record with the letter's values. The test then changes comment,
        // which has a column, and adds agency, which has none.
        l.CCNF.ExportToNative(r);
        r["comment"] = "typed";
        r["agency"] = "Acme";
        // Importing puts comment back into its column, while agency goes into the packed data
        // blob.
        l.CCNF.ImportFromNative(r);
        string err = "";
        Assert.True(l.Save(conn, ref err), err);
        Letter back = null;
        Assert.True(Letter.Load(conn, l.Id, ref back));
        Assert.Equal("typed", back.CCNF.getString("comment"));
        // The blob unpacks to a flat list of name, value pairs.
        Assert.Equal(new object[] { "agency", "Acme" }, CMN.Utils.UnpackTypeObjectList(back.CCNF.get("data") as byte[]));
    }

    [Fact]
    public void SaveAnsweredNoInTheCcnfEditorLeavesTheLetterUnsaved()
    {
        TestDisplay.Ensure();
        TestDb.Reset(Data);
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        Letter l = Letter.Create(Client.Get(1), new DateTime(2026, 12, 18), false);
        // "Save Changes?" is answered No
        EventHandler no = null;
        // Runs on each Idle event until the message box, found by its form type name, is open. It
        // then unhooks itself, so it answers only once, and it closes the box with No.
        no = (s, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null) return;
            Application.Idle -= no;
            box.DialogResult = DialogResult.No;
        };
        Application.Idle += no;
        // Ticking box A of c_checks makes a change, so Save_Click raises the question that the
        // Idle handler answers.
        NotebookTests.Answer<SELRABEX.CCNFForm>(d =>
        {
            DateFieldTable tbl = VisitReportsTests.Field<DateFieldTable>(d, "tbl");
            ((CheckBox)tbl.get("c_checks:A")).Checked = true;
            NotebookTests.Call(d, "Save_Click", null, EventArgs.Empty);
        });
        Assert.Equal(DialogResult.Cancel, SELRABEX.CCNFForm.OpenEditor(l));
    }

    [Fact]
    public void StockCommentsAreLoadedByType()
    {
        IDbConnection conn = TestDb.Reset(Data);
        DataModel.DictItem.List_t l = new DataModel.DictItem.List_t();
        // Only comments of the requested type come back, so the other row is left out.
        Assert.True(DataModel.Comment.LoadList(DataModel.Comment.Type.CCNF_MIF, conn, null, l));
        Assert.Equal(new[] { "Refused. " }, l.Select(c => c.Name));
    }
}
