/*
 * A stand-in for the billing web robot, the outside program that works the state's billing
 * portal. It talks to no portal and invents no portal answer: it takes the pending requests (the
 * tasks of the billing database with status 0, and the <uid>.req files under BillingPath that
 * have no .ans yet), parses each with the program's own request classes (ParseType, then the
 * kind's ParseRequest), calls the kind's Save(conn, tran) where the class has one, marks the task
 * done (status 1; 2 when it cannot be read) and writes <uid>.ans with what it read. It handles
 * what is pending and ends.
 * Start it in the program's folder: mono WebRobot.exe [config.cfg]
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;

static class WebRobot
{
    // BillingPath as written in config.cfg (webrobot\base), with this system's separators
    static string Folder { get { return WebRobotRequest.BillingPath.Replace('\\', Path.DirectorySeparatorChar); } }

    static int Main(string[] args)
    {
        Global.Config.Path = args.Length > 0 ? args[0] : "config.cfg";
        Global.Config.Reconfig();
        IDbConnection conn = BillingDBUtils.OpenBillingConnection;

        List<KeyValuePair<uint, string>> tasks = new List<KeyValuePair<uint, string>>();
        using (IDataReader r = SqlMacros.QueryCommand("select id, task from tasks where status = 0 order by sort, id", conn, null).ExecuteReader())
            while (r.Read()) tasks.Add(new KeyValuePair<uint, string>(Convert.ToUInt32(r[0]), r[1] as string ?? ""));
        foreach (KeyValuePair<uint, string> t in tasks)
        {
            IDbTransaction tran = conn.BeginTransaction();
            bool ok = Take(t.Value, conn, tran);
            SqlMacros.QueryCommand("update tasks set status = @s where id = @id", conn, tran).With("@s", ok ? 1 : 2).With("@id", t.Key).ExecuteNonQuery();
            tran.Commit();
        }
        if (Directory.Exists(Folder))
        {
            foreach (string req in Directory.GetFiles(Folder, "*.req"))
            {
                if (File.Exists(Path.ChangeExtension(req, ".ans"))) continue;
                IDbTransaction tran = conn.BeginTransaction();
                Take(File.ReadAllText(req), conn, tran);
                tran.Commit();
            }
        }
        BillingDBUtils.CloseBillingConnection(conn);
        return 0;
    }

    /// <summary>
    /// Parses one request, stores it where its kind does, and writes its answer file.
    /// </summary>
    static bool Take(string xml, IDbConnection conn, IDbTransaction tran)
    {
        WebRobotRequest r = new WebRobotRequest();
        r.RequestXml = xml;
        bool ok = r.ParseType();
        string values = "";
        bool saved = false;
        switch (ok ? r.Type : "")
        {
            case "create_claim":
                CreateClaimsRequest cc = new CreateClaimsRequest(r);
                ok = cc.ParseRequest();
                values = string.Format("member {0}, {1} {2}, {3}-{4}, amount {5}, level {6}", cc.MemberID, cc.FirstName, cc.LastName,
                    DTime.ToMMddyyyy(cc.StartDate, "/"), DTime.ToMMddyyyy(cc.ThroughDate, "/"), cc.Amount, cc.LevelText);
                break;
            case "view_claims":
                ViewClaimsRequest vc = new ViewClaimsRequest(r);
                ok = vc.ParseRequest();
                values = string.Format("member {0}, tcn {1}, {2}-{3}, provider {4}", vc.MemberID, vc.TCN,
                    DTime.ToMMddyyyy(vc.StartDate, "/"), DTime.ToMMddyyyy(vc.ThroughDate, "/"), vc.ProviderId);
                break;
            case "void_claim":
                VoidClaimRequest vo = new VoidClaimRequest(r);
                ok = vo.ParseRequest();
                values = string.Format("tcn {0}, provider {1}", vo.TCN, vo.ProviderId);
                break;
            case "view_eligibility":
                ViewEligibilityRequest ve = new ViewEligibilityRequest(r);
                ok = ve.ParseRequest();
                values = "member " + ve.MemberID;
                saved = ok && ve.Save(conn, tran);
                break;
            case "ghp_reports":
                LoadGHPReportsRequest gr = new LoadGHPReportsRequest(r);
                ok = gr.ParseRequest();
                saved = ok && gr.Save(conn, tran);
                break;
            case "distance":
                DistanceRequest di = new DistanceRequest(r);
                ok = di.ParseRequest();
                values = string.Format("from {0} to {1}", di.Source, di.Dest);
                saved = ok && di.Save(conn, tran);
                break;
            default:
                ok = false;
                break;
        }
        Console.WriteLine("{0} {1} {2}: {3}{4}", ok ? "done" : "unreadable", r.Type, r.UID, values, saved ? " (stored)" : "");
        if (r.UID != null)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, r.AnswerFileName), string.Format(
                "<?xml version=\"1.0\"?><ANSWER type='{0}' uid='{1}' parsed='{2}' stored='{3}' robot='stand-in, no portal'>{4}</ANSWER>",
                SecurityElement.Escape(r.Type), SecurityElement.Escape(r.UID), ok ? 1 : 0, saved ? 1 : 0, SecurityElement.Escape(values)));
        }
        return ok;
    }
}
