/*
 * Holds app-wide static state: role checks against the current user, a developer-only text log,
 * the loader that fills reference lists and clients from the database, and display colours and
 * connection settings read from a config file. InitDictionaries runs its loads in a fixed order
 * with an open connection, and it skips client loading when no current user is set.
 * Config.Reconfig writes straight into static fields of DBUtils and WebRobotRequest. Settings it
 * reads therefore reach only code that uses those fields afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Sql;
using Common;
using CMN;
using DataModel;
using Billing;
using System.Data;
using System.IO;

public class Global
{
    public static string Version = "";
    public static bool ReportsAsImage = false;
    /// <summary>
    /// Evaluated once when the class is first used, so it keeps that moment rather than tracking
    /// the live time.
    /// </summary>
    public static DateTime CurrentDate = DateTime.Now;
    public static bool UseRealStates = false;

    /// <summary>
    /// True for users with the "manager" role and for any user with the developer flag.
    /// </summary>
    public static bool HasManager
    {
        get
        {
            return CMN.User.Current.HasRole("manager") || CMN.User.Current.HasDeveloper;
        }
    }

    /// <summary>
    /// Same rule as HasManager, but checks the "attendance" role.
    /// </summary>
    public static bool HasAttendance
    {
        get
        {
            return CMN.User.Current.HasRole("attendance") || CMN.User.Current.HasDeveloper;
        }
    }

    /// <summary>
    /// Writes only when the current user has the developer flag. Each entry is appended to a fixed
    /// file on the C: drive as a timestamp line, the text, and a blank line.
    /// </summary>
    public static void Log(string text)
    {
        if (CMN.User.Current.HasDeveloper)
        {
            File.AppendAllText(@"c:\daycare_log.txt", DTime.ToMMddyyyyHHmmSS(DTime.Now, "/") + "\n" + text + "\n\n");
        }
    }

    /// <summary>
    /// An empty list means load everything, including users; otherwise only the lists whose keys
    /// appear are reloaded. Keys are matched case-sensitively, so "ICD9" works but "icd9" does not.
    /// Once a load returns false, every later gated load is skipped. For ls = {"county","nurse"},
    /// users are not reloaded, County and then Nurse load, and clients load last if both succeeded
    /// and a user is current.
    /// </summary>
    public static bool InitDictionaries(IDbConnection conn, IDbTransaction tran, List<string> ls)
    {
        bool all = ls.Count == 0;
        bool ok = true;

        if (all)
            ok = CMN.User.LoadUsers("select * from users", conn, tran);
        if ((all || ls.Contains("cancel")) && ok)
            ok = CancelReason.LoadList(conn, tran);
        if ((all || ls.Contains("county")) && ok)
            ok = County.LoadList(conn, tran);
        if ((all || ls.Contains("marital")) && ok)
            ok = Marital.LoadList(conn, tran);
        if ((all || ls.Contains("race")) && ok)
            ok = Race.LoadList(conn, tran);
        // The single "race" key loads both the full and the short race list.
        if ((all || ls.Contains("race")) && ok)
            ok = Race.LoadShortList(conn, tran);
        if ((all || ls.Contains("culture")) && ok)
            ok = Culture.LoadList(conn, tran);
        if ((all || ls.Contains("casemanagers")) && ok)
            ok = CaseManager.LoadCaseManagers(conn, tran);
        if ((all || ls.Contains("doctors")) && ok)
            ok = Doctor.LoadDoctors(conn, tran);
        if ((all || ls.Contains("nurse")) && ok)
            ok = Nurse.LoadList(conn, tran);
        if ((all || ls.Contains("hospital")) && ok)
            ok = Hospital.LoadList(conn, tran);
        if ((all || ls.Contains("ICD9")) && ok)
            ok = ICDCode.LoadCodes(conn, tran);
        // The pharmacy and medication-profile loads run even after an earlier failure, and their
        // results never change ok.
        if (all || ls.Contains("pharmacy"))
            PharmacyOld.LoadPharmacys();
        if (all || ls.Contains("medprofile"))
            MedicationRecord.LoadAll(conn);
        if ((all || ls.Contains("specmarks")) && ok)
            ok = SpecMark.Load(conn);

        // Clients are reloaded on every call, whatever keys were asked for, as long as everything
        // before succeeded and a user is current.
        if (ok && CMN.User.Current != null)
            ok = Client.LoadClients(conn);
        return ok;
    }

    /// <summary>
    /// Loads every list by passing an empty key list.
    /// </summary>
    public static bool InitDictionaries(IDbConnection conn, IDbTransaction tran)
    {
        return InitDictionaries(conn, tran, new List<string>());
    }

    /// <summary>
    /// Static display colours with built-in defaults that Reconfig can override, plus the path of
    /// the config file.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// When left empty, both methods below fall back to "config.cfg", a relative path resolved
        /// against the process working directory.
        /// </summary>
        public static string Path = ""; 
        #region Color Constants
        public static Color VisitedBGColor = Color.Green;  // Visited
        public static Color PlannedBGColor = Color.Yellow; // Planned
        public static Color CanceledBGColor = Color.LightGray; // Canceled
        public static Color BillableBGColor = Color.White;  // Billable
        public static Color InvalidBGColor = Color.Red; // Invalid

        public static Color VisitedFColor = Color.Red;  // Visited
        public static Color PlannedFColor = Color.Black;  // Planned
        public static Color CanceledFColor = Color.Black;  // Canceled
        public static Color BillableFColor = Color.Red;  // Billable
        public static Color InvalidFColor = Color.Yellow;  // Invalid
        #endregion

        public static void SaveCustomSettings()
        {
            if (Path==null || Path.Length == 0)
            {
                Path = "config.cfg";
            }
            if (File.Exists(Path))
            {
                List<string> lines = new List<string>(File.ReadAllLines(Path));
                File.WriteAllLines(Path, lines.ToArray());
            }
        }
        /// <summary>
        /// Reads the file line by line as key=value pairs; a missing file leaves every default
        /// untouched. Keys are matched case-insensitively, values are used as written with no
        /// trimming, and lines without '=' or with unknown keys are skipped. Only the text between
        /// the first and second '=' becomes the value, so "password=a=b" sets the password to "a".
        /// </summary>
        public static void Reconfig()
        {
            if (Path == null || Path.Length == 0)
            {
                Path = "config.cfg";
            }
            if (File.Exists(Path))
            {
                string[] lines = File.ReadAllLines(Path);
                foreach (string line in lines)
                {
                    string[] s = line.Split(new char[] { '=' }, 2);
                    if (s.Length >= 2)
                    {
                        // Colour values are converted with CommonUtils.ColorFromString. The last
                        // four keys set the billing path and the database server, name and
                        // password, which are held by other classes.
                        switch (s[0].ToLower())
                        {
                            case "invalidbgcolor": Config.InvalidBGColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "billablebgcolor": Config.BillableBGColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "visitedbgcolor": Config.VisitedBGColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "plannedbgcolor": Config.PlannedBGColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "canceledbgcolor": Config.CanceledBGColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "invalidfcolor": Config.InvalidFColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "billablefcolor": Config.BillableFColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "visitedfcolor": Config.VisitedFColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "plannedfcolor": Config.PlannedFColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "canceledfcolor": Config.CanceledFColor = CommonUtils.ColorFromString(s[1]);
                                break;
                            case "billingpath": WebRobotRequest.BillingPath = s[1];
                                break;

                            case "server": DBUtils.Server = s[1];
                                break;

                            case "database": DBUtils.DataBase = s[1];
                                break;
                            case "password": DBUtils.Password = s[1];
                                break;

                        }
                    }
                }
            }
        }
    }
}
