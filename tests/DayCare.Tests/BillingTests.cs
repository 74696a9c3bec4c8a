using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using SYRETIA.CALSAVIA;
using Xunit;

[Collection("db")]
public class BillingTests
{
    // Ann (M1) is scheduled 12 units a day (3 hours: 15_min, 4.21), Bob (M2) 8 (2 hours: 15_max,
    // 4.74), Cid (M3) has two schedule lines (no rate). Visit 1 has the stored invoice 10 with TCN
    // 2026110200001; visits 5 and 6 are Ann's two on one day; invoice 11 has no visit.
    const string Data = @"
insert into medicaid_providers(id,alias,provider_id,name,city,type) values (1,'PCS1','111','Care','Macon',0);
insert into clients(id,firstName,lastName,ssn,medicaid) values (1,'Ann','Able','1','M1'),(2,'Bob','Baker','2','M2'),(3,'Cid','Cole','3','M3');
insert into client_enroll(client,value,date) values (1,1,'2026-01-05'),(2,1,'2026-01-05'),(3,1,'2026-01-05');
insert into client_programs(client,program,date) values (1,1,'2026-01-05'),(2,1,'2026-01-05'),(3,1,'2026-01-05');
insert into client_schedule(id,client,date) values (1,1,'2026-01-05'),(2,2,'2026-01-05'),(3,3,'2026-01-05');
insert into client_schedule_lines(owner,sort,totallen,start,weekplan) values
 (1,0,12,'2026-01-05 09:00:00','HHHHHHH'),(2,0,8,'2026-01-05 09:00:00','HHHHHHH'),
 (3,0,4,'2026-01-05 09:00:00','HHHHHHH'),(3,1,4,'2026-01-05 14:00:00','HHHHHHH');
insert into selrabex_visits(id,date,client,status,step,start,len) values
 (1,'2026-11-02',1,3,1,'2026-11-02 09:00:00',12),(2,'2026-11-03',2,3,1,'2026-11-03 09:00:00',8),
 (3,'2026-11-04',1,2,1,'2026-11-04 09:00:00',12),(4,'2026-11-04',3,3,1,'2026-11-04 09:00:00',8),
 (5,'2026-11-06',1,3,1,'2026-11-06 09:00:00',6),(6,'2026-11-06',1,3,1,'2026-11-06 14:00:00',6);
insert into selrabex_invoices(id,date,medicaid,provider,program,units,rate,amount) values
 (10,'2026-11-02','M1','','PCS1',12,4.5,54),(11,'2026-11-07','M2','','PCS1',8,4.74,37.92);
insert into selrabex_invoice_visits(invoice,visit) values (10,1);
insert into selrabex_invoice_tcn(invoice,tcn) values (10,'2026110200001');
";

    // c1 matches invoice 10 by TCN only (another day), c2 Bob's new invoice by member and day,
    // c3 no member's, c4 Ann's day of two invoices (ambiguous); c5 voids c1.
    const string Claims = @"
insert into vicnclaims(provider,tcn,member,startDate,status,amount,billed,radate) values
 ('',2026110200001,'M1','2026-11-05','PAID',54,54,'2026-11-20'),
 ('',2026110300002,'M2','2026-11-03','PAID',37.92,37.92,'2026-11-20'),
 ('',2026110400003,'M9','2026-11-04','DENIED',0,10,null),
 ('',2026110600004,'M1','2026-11-06','PAID',10,10,null),
 ('',2026110200005,'M1','2026-11-02','VOID',-54,54,'2026-11-27');
";

    static void Load()
    {
        TestDb.Reset(Data);
        TestDb.ResetBilling(Claims);
        Assert.True(SELRABEXClaim.Load(DBUtils.OpenConnection, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), null), Sql.Record.LastError);
    }

    static ulong[] Tcns(uint visit)
    {
        return SELRABEXClaim.AllVisitsInfo[visit].Invoice.SELRABEXClaims.Select(c => c.TCN).ToArray();
    }

    [Fact]
    public void ClaimsMatchInvoicesByTcnThenByTheOnlyInvoiceOfTheMemberAndDay()
    {
        Load();
        Assert.Equal(10u, SELRABEXClaim.AllVisitsInfo[1].Invoice.Id);
        // by TCN first, then by the single invoice of M1 on 11/02 (the void)
        Assert.Equal(new ulong[] { 2026110200005, 2026110200001 }, Tcns(1).OrderByDescending(t => t));
        Assert.Equal(new ulong[] { 2026110300002 }, Tcns(2));
        Assert.Empty(Tcns(3));
        Assert.Empty(Tcns(5));
        Assert.Empty(Tcns(6));
        Assert.Equal(11u, SELRABEXClaim.UnvisitedInvoices.Single().Invoice.Id);

        // a provider filter keeps only that provider's invoices and claims
        Assert.True(SELRABEXClaim.Load(DBUtils.OpenConnection, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), new[] { "000000000F" }));
        Assert.Null(SELRABEXClaim.AllVisitsInfo[1].Invoice.SELRABEXClaims.FirstOrDefault());
        Assert.Empty(SELRABEXClaim.UnvisitedInvoices);
    }

    [Fact]
    public void NewInvoicesTakeTheRateOfTheScheduledUnitsAndAreSavedAndDeleted()
    {
        Load();
        SELRABEXClaim bob = SELRABEXClaim.AllVisitsInfo[2].Invoice, ann = SELRABEXClaim.AllVisitsInfo[3].Invoice, cid = SELRABEXClaim.AllVisitsInfo[4].Invoice;
        Assert.Equal(new object[] { 0u, 8u, 4.74f, 37.92f, "M2", "PCS1" }, new object[] { bob.Id, bob.Units, bob.Rate, bob.getFloat("amount"), bob.Medicaid, bob.Program });
        // a visit that is not billable gets no units and so no amount; two schedule lines give no rate
        Assert.Equal(new object[] { 0u, 4.21f, 0f }, new object[] { ann.Units, ann.Rate, ann.getFloat("amount") });
        Assert.Equal(0f, cid.getFloat("amount"));
        Assert.Equal("\\PCS1\\?\\?", SELRABEXClaim.AllVisitsInfo[4].SInfo);

        IDbConnection conn = DBUtils.OpenConnection;
        string err = "";
        IDbTransaction tran = conn.BeginTransaction();
        Assert.True(bob.Create(conn, tran, ref err), err);
        tran.Commit();
        bob.TCNList.Add("2026110300002");
        bob.set("units", "7");
        tran = conn.BeginTransaction();
        Assert.True(bob.Update(conn, tran, ref err), err);
        tran.Commit();
        Assert.Equal("7 2026110300002 2", TestDb.Scalar("select concat(i.units,' ',t.tcn,' ',v.visit) from selrabex_invoices i join selrabex_invoice_tcn t on t.invoice=i.id join selrabex_invoice_visits v on v.invoice=i.id where i.id=" + bob.Id));

        // the claims report takes the stored invoice's amount for the day
        SELRABEXInvoice.ClientDict_t records = SYRETIA.BillingForm.ReportRecords(conn, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30));
        SELRABEXInvoice day = records["M2"][new DateTime(2026, 11, 3)];
        Assert.Equal(7 * 4.74f, day.BillingAmount, 3);
        Assert.Equal(37.92f, day.Paid);
        Assert.Equal(-54f, records["M1"][new DateTime(2026, 11, 2)].Void);

        tran = conn.BeginTransaction();
        Assert.True(bob.Delete(conn, tran, ref err), err);
        tran.Commit();
        Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(string.Format("select (select count(*) from selrabex_invoices where id={0})" +
            "+(select count(*) from selrabex_invoice_tcn where invoice={0})+(select count(*) from selrabex_invoice_visits where invoice={0})", bob.Id))));
    }

    [Fact]
    public void ClaimsAreReadFromTheRobotsXmlAndInTheCallersTransaction()
    {
        // a claim written as an empty element leaves the reader on it, so the next one is read too
        XmlTextReader r = new XmlTextReader("<CLAIMS><CLAIM tcn='1' status='PAID'/><CLAIM tcn='2' status='DENIED'></CLAIM></CLAIMS>", XmlNodeType.Document, null);
        List<ulong> tcns = new List<ulong>();
        while (r.Read())
            if (r.Name == "CLAIM" && r.NodeType == XmlNodeType.Element)
            {
                Claim c = new Claim();
                Assert.True(c.ReadXml(r));
                tcns.Add(c.TCN);
            }
        Assert.Equal(new ulong[] { 1, 2 }, tcns);

        TestDb.ResetBilling(Claims);
        IDbConnection bc = BillingDBUtils.OpenBillingConnection;
        IDbTransaction tran = bc.BeginTransaction();
        Claim.List_t list = new Claim.List_t();
        Assert.True(Claim.LoadList(bc, tran, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), list), Sql.Record.LastError);
        tran.Rollback();
        BillingDBUtils.CloseBillingConnection(bc);
        Assert.Equal(5, list.Count);
    }
}
