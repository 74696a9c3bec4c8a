/*
 * RNVisitFacade: sends RN visits to the tablet cloud service, where the nurse's tablet picks them
 * up; each visit goes as one JSON object with the client's and the nurse's names, in one POST to
 * Url (on these machines the stand-in stubs/TabletCloud receives them).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using Newtonsoft.Json;
using Utils.UI;

namespace SELRABEX
{
    public static class RNVisitFacade
    {
        public static string Url = "http://127.0.0.1:8765/visits";

        public static bool SendToCloud(List<RNVisit> visits, IDbConnection conn, string userName, ProgressForm progress)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (RNVisit v in visits)
            {
                Client c = Client.Get(v.ClientId);
                Employee e = Employee.Get(v.EmployeeId);
                Dictionary<string, object> d = new Dictionary<string, object>();
                d["id"] = v.Id;
                d["date"] = DTime.ToMMddyyyy(v.Date, "/");
                d["time"] = v.Shift == null ? "" : v.Shift.IntervalInfo;
                d["type"] = v.SubTypeTitle;
                d["status"] = v.Status.ToString();
                d["client"] = v.ClientId;
                d["clientName"] = c == null ? "" : c.FullName;
                d["address"] = c == null ? "" : c.FullAddress;
                d["employee"] = v.EmployeeId;
                d["employeeName"] = e == null ? "" : e.FullName;
                list.Add(d);
            }
            if (progress != null) progress.SetText("Sending " + list.Count + " visit(s)...");
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                    wc.UploadString(Url, "POST", JsonConvert.SerializeObject(new { user = userName, visits = list }));
                }
                return true;
            }
            catch (Exception ex)
            {
                Sql.Record.LastError = ex.Message;
            }
            return false;
        }
    }
}
