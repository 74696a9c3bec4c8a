/*
 * Tests registration document packages and the deadline checkers, then the client form's outgoing
 * packages button. Each test resets the database and calls RegDoc.DocType.Reset before any
 * document type is used. Documents are saved through the Save helper, which fails the test with
 * Save's error text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[Collection("db")]
public class RegDocTests
{
    // The registration package holds Appendix F (certified date required) and Care Path (PCP date
    // not required). Ann is enrolled, Bob was discharged long ago.
    const string Data = @"
insert into clients(id,firstName,lastName,ssn,medicaid) values (1,'Ann','Able','1','M1'),(2,'Bob','Baker','2','M2');
insert into client_enroll(client,value,date) values (1,1,'2020-01-06'),(2,1,'2020-01-06'),(2,0,'2020-02-01');
insert into regdoc_types(id,code,title,subgroup,package) values (1,'reg','Registration',0,null),(2,'app_f','Appendix F',0,1),(3,'care_path','Care Path',0,1);
insert into regdoc_fields(type,name,title,fieldtype,required) values ('app_f','certified','Certified','date',1),('care_path','pcp_date','PCP date','date',0);
";

    static RegDoc.Document Save(IDbConnection conn, uint client, uint type, DateTime received, string field, DateTime? date)
    {
        RegDoc.Document d = new RegDoc.Document(client, RegDoc.DocType.Get(type), received);
        // Only a non-null date is written to the named field, so null leaves that date unset.
        if (date != null) d.Data.set(field, new DTime(date.Value));
        string err = "";
        Assert.True(d.Save(conn, null, ref err), err);
        return d;
    }

    [Fact]
    public void APackageIsUncompletedWhileADocumentOrARequiredDateIsMissing()
    {
        IDbConnection conn = TestDb.Reset(Data);
        RegDoc.DocType.Reset();
        Func<DTime> first = () => RegDoc.Document.FirstUncomplitedPackage(conn, 1, RegDoc.DocType.SubGroup.Registration);
        // Types 2 and 3 both name 1 as their package, which gives a single registration package
        // whose members keep that order.
        Assert.Equal(new[] { "Appendix F", "Care Path" }, RegDoc.DocType.Packages(RegDoc.DocType.SubGroup.Registration).Single().Members.Select(t => t.Title));
        Assert.Equal(new DateTime(2020, 1, 6), first().Date);            // nothing received: the enrollment date
        // Care Path saved without its date still counts, since that date is not required.
        Save(conn, 1, 3, new DateTime(2020, 3, 1), "pcp_date", null);
        RegDoc.Document f = Save(conn, 1, 2, new DateTime(2020, 2, 1), "certified", null);
        Assert.Equal(new DateTime(2020, 2, 1), first().Date);            // Appendix F lacks its required date
        f.Data.set("certified", new DTime(new DateTime(2021, 2, 1)));
        string err = "";
        Assert.True(f.Save(conn, null, ref err), err);
        Assert.Null(first());
        Assert.Null(RegDoc.Document.FirstUncomplitedPackage(conn, 1, RegDoc.DocType.SubGroup.Out));
    }

    [Fact]
    public void TheCheckersFlagDocumentsPastTheirDeadlines()
    {
        IDbConnection conn = TestDb.Reset(Data);
        RegDoc.DocType.Reset();
        DateTime today = DateTime.Today;
        // Client 1 gets Care Paths received 91 and 89 days ago with no PCP date, and one received
        // 120 days ago with PCP date 100 days ago. Client 1 also gets an Appendix F certified
        // until 30 days ahead. Client 2, who was discharged, gets a Care Path.
        RegDoc.Document late = Save(conn, 1, 3, today.AddDays(-91), "pcp_date", null);
        RegDoc.Document early = Save(conn, 1, 3, today.AddDays(-89), "pcp_date", null);
        RegDoc.Document signed = Save(conn, 1, 3, today.AddDays(-120), "pcp_date", today.AddDays(-100));
        RegDoc.Document soon = Save(conn, 1, 2, today, "certified", today.AddDays(30));
        RegDoc.Document inactive = Save(conn, 2, 3, today.AddDays(-200), "pcp_date", null);
        // Run maps each flagged document id to its message.
        var flagged = RegDoc.Searcher.Run(conn, SELRABEX.RegDocLocal.Checkers(), 0);
        // only the latest Care Path of a client is checked, so Ann's late one stays unflagged
        Assert.DoesNotContain(late.Id, flagged.Keys);
        Assert.Contains(soon.Id, flagged.Keys);
        // The message gives the expiry date in MM/dd/yyyy form.
        Assert.Equal("'Certified' will expire " + DTime.ToMMddyyyy(today.AddDays(30), "/"), flagged[soon.Id]);
        // Client 2 is no longer enrolled, so that document is not checked.
        Assert.DoesNotContain(inactive.Id, flagged.Keys);

        // With the two newer Care Paths gone, the 91-day one is the latest, and this run (last
        // argument 1) flags it as due. The two flags are it and Appendix F.
        TestDb.Run(conn, "delete from regdoc_documents where id in (" + early.Id + "," + signed.Id + ")");
        flagged = RegDoc.Searcher.Run(conn, SELRABEX.RegDocLocal.Checkers(), 1);
        Assert.StartsWith("'PCP date' due after", flagged[late.Id]);
        Assert.Equal(2, flagged.Count);
    }
}

[Collection("db")]
public class ClientFormPackagesTests
{
    [Fact]
    public void OutgoingPackagesButtonOpensTheClientsOutPackagesAndFollowsTheirState()
    {
        // Both types are in subgroup 1, with type 2 packaged under type 1. The client has received
        // nothing.
        TestDb.Reset(@"
insert into clients(id,firstName,lastName,ssn) values (1,'Ann','Able','1');
insert into client_enroll(client,value,date) values (1,1,'2020-01-06');
insert into regdoc_types(id,code,title,subgroup,package) values (1,'out','Transfer',1,null),(2,'disch','Discharge summary',1,1);");
        RegDoc.DocType.Reset();
        TestDisplay.Ensure();
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        UI.ClientForm form = new UI.ClientForm();
        Assert.True(form.LoadClient(1));
        form.Show();
        Button btn = (Button)VisitReportsTests.Field<DateFieldTable>(form, "tbl")["btnOutPackage"];
        // With nothing received, the button shows the enrollment date and turns red.
        Assert.Equal("Outcoming Packages (01/06/2020)", btn.Text);
        Assert.Equal(System.Drawing.Color.Red, btn.BackColor);

        Func<RegDoc.RegDocsListForm, ListView> list = f => f.Controls.OfType<ListView>().Single();
        string before = null, after = null;
        // The list's fifth column holds the member's state. Selecting the row and clicking Add
        // opens the document form, answered with no edits so it closes with OK, and the document
        // is saved.
        NotebookTests.Answer<RegDoc.RegDocsListForm>(f =>
        {
            before = list(f).Items[0].SubItems[4].Text;
            list(f).Items[0].Selected = true;
            NotebookTests.Answer<RegDoc.DocNativeForm>(d => { });
            f.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == "Add").PerformClick();
        });
        btn.PerformClick();
        Assert.Equal("missing", before);
        Assert.Equal(1L, Convert.ToInt64(TestDb.Scalar("select count(*) from regdoc_documents where client=1 and type=2")));
        // Once the package is complete, the date drops from the text and the color returns to
        // ButtonFace.
        Assert.Equal("Outcoming Packages", btn.Text);
        Assert.Equal(SystemColors.ButtonFace, btn.BackColor);
        // Reopening the list shows the member as complete.
        NotebookTests.Answer<RegDoc.RegDocsListForm>(f => after = list(f).Items[0].SubItems[4].Text);
        btn.PerformClick();
        Assert.Equal("complete", after);
        form.Dispose();
    }
}
