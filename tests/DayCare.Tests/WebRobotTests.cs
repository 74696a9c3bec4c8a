/*
 * Round-trip tests for the robot requests. Each request is built and saved to produce its XML.
 * Received then mimics the robot's side: it keeps only the XML and must read back the expected
 * kind. The request is rebuilt from that and parsed, and its fields are compared with what was
 * sent. Two tests also go through the billing database: one queues a task, the other stores a
 * distance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

[Collection("db")]
public class WebRobotTests
{
    // The robot's side: a new request holding only the XML, its kind read back first.
    static WebRobotRequest Received(WebRobotRequest sent, string type)
    {
        WebRobotRequest r = new WebRobotRequest();
        r.RequestXml = sent.RequestXml;
        Assert.True(r.ParseType());
        // The kind string is the first thing the robot learns, and the right request class is
        // chosen from it.
        Assert.Equal(type, r.Type);
        return r;
    }

    [Fact]
    public void CreateClaim()
    {
        // The names contain an apostrophe and an ampersand so that characters special to XML are
        // carried through the round trip.
        CreateClaimsRequest sent = new CreateClaimsRequest("M1", "O'Neil & Able", "Ann", 12.5f, "", "111", "", "", new DTime(new DateTime(1940, 2, 3)),
            new DTime(new DateTime(2026, 11, 2)), new DTime(new DateTime(2026, 11, 2)), "TF", "t1019", 2, new List<string> { "250.00", "bad code", "401.9" }, "PCS1", 12);
        sent.Save();
        CreateClaimsRequest back = new CreateClaimsRequest(Received(sent.Request, "create_claim"));
        Assert.True(back.ParseRequest());
        Assert.Equal(sent.Request.UID, back.Request.UID);
        // Amount 12.5f comes back as the text "12.50". Units are read from a private field through
        // reflection.
        Assert.Equal(new object[] { "M1", "O'Neil & Able", "Ann", "12.50", "PCS1", new DateTime(2026, 11, 2), new DateTime(2026, 11, 2), 12u },
            new object[] { back.MemberID, back.LastName, back.FirstName, back.Amount, back.LevelText, back.StartDate.Date, back.ThroughDate.Date,
                typeof(CreateClaimsRequest).GetField("units_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(back) });
        // "bad code" leaves no diagnosis2 attribute, but "401.9" keeps its third position as
        // diagnosis3.
        Assert.Contains("diagnosis1='250.00' diagnosis3='401.9' ", sent.Request.RequestXml);
    }

    [Fact]
    public void ViewClaims()
    {
        ViewClaimsRequest sent = new ViewClaimsRequest("M1", "2026110200001", new DTime(new DateTime(2026, 11, 1)), new DTime(new DateTime(2026, 11, 30)), "111");
        sent.Save();
        ViewClaimsRequest back = new ViewClaimsRequest(Received(sent.Request, "view_claims"));
        Assert.True(back.ParseRequest());
        // The UID ends with an underscore followed by the provider id.
        Assert.EndsWith("_111", back.Request.UID);
        Assert.Equal(new object[] { "M1", "2026110200001", "111", new DateTime(2026, 11, 1), new DateTime(2026, 11, 30) },
            new object[] { back.MemberID, back.TCN, back.ProviderId, back.StartDate.Date, back.ThroughDate.Date });
    }

    [Fact]
    public void VoidClaim()
    {
        VoidClaimRequest sent = new VoidClaimRequest(2026110200001, "111");
        sent.Save();
        VoidClaimRequest back = new VoidClaimRequest(Received(sent.Request, "void_claim"));
        Assert.True(back.ParseRequest());
        // The TCN comes back as a ulong equal to the number sent.
        Assert.Equal(new object[] { sent.Request.UID, 2026110200001ul, "111" }, new object[] { back.Request.UID, back.TCN, back.ProviderId });
    }

    [Fact]
    public void ViewEligibilityKeepsTheProvider()
    {
        ViewEligibilityRequest sent = new ViewEligibilityRequest("M1", "111");
        sent.Save();
        ViewEligibilityRequest back = new ViewEligibilityRequest(Received(sent.Request, "view_eligibility"));
        Assert.True(back.ParseRequest());
        Assert.Equal("M1", back.MemberID);
        // The provider is kept only in a private field, so reflection reads it.
        Assert.Equal("111", typeof(ViewEligibilityRequest).GetField("provider_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(back));
        // no portal answer: nothing to store
        Assert.False(back.Save(null, null));
    }

    [Fact]
    public void GhpReportsAreQueuedAsATaskOfTheBillingDatabase()
    {
        TestDb.ResetBilling();
        LoadGHPReportsRequest sent = new LoadGHPReportsRequest();
        sent.Save();
        // Saving only builds the XML. CreateTask is the step that writes it to the billing
        // database, where it is read back as the single task with status 0.
        Assert.True(sent.Request.CreateTask("", sent.Request.RequestXml, 0));
        IDbConnection bc = BillingDBUtils.OpenBillingConnection;
        WebRobotRequest queued = new WebRobotRequest();
        queued.RequestXml = (string)SqlMacros.QueryCommand("select task from tasks where status = 0", bc, null).ExecuteScalar();
        BillingDBUtils.CloseBillingConnection(bc);
        LoadGHPReportsRequest back = new LoadGHPReportsRequest(Received(queued, "ghp_reports"));
        Assert.True(back.ParseRequest());
        Assert.Equal(sent.Request.UID, back.Request.UID);
    }

    [Fact]
    public void DistanceIsStoredOnTheRobotsSide()
    {
        TestDb.ResetBilling();
        DistanceRequest sent = new DistanceRequest("5 O'Hara St", "Macon", "1 Main St", "Athens & Clarke");
        sent.Save();
        DistanceRequest back = new DistanceRequest(Received(sent.Request, "distance"));
        Assert.True(back.ParseRequest());
        // Street and city are joined with ", " into each address.
        Assert.Equal(new[] { "5 O'Hara St, Macon", "1 Main St, Athens & Clarke" }, new[] { back.Source, back.Dest });
        IDbConnection bc = BillingDBUtils.OpenBillingConnection;
        IDbTransaction tran = bc.BeginTransaction();
        Assert.True(back.Save(bc, tran));
        // Saving twice in one transaction still leaves one row for the address, as the count below
        // shows.
        Assert.True(back.Save(bc, tran));
        tran.Commit();
        // The apostrophe is doubled so the SQL literal matches "5 O'Hara St, Macon".
        Assert.Equal(1L, Convert.ToInt64(SqlMacros.QueryCommand("select count(*) from distances where address1 = '5 O''Hara St, Macon'", bc, null).ExecuteScalar()));
        BillingDBUtils.CloseBillingConnection(bc);
    }
}
