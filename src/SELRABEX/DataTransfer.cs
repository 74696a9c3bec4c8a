/*
 * Moves clinic reference data, client records and weekly visit schedules into and out of XML text,
 * with each database row stored as a base64-wrapped packed record. Pack methods append pairs to a
 * list of strings: a file name followed by its content. SavePacked writes such pairs under a
 * folder, and UnpackDB, DecodeClient and Schedule.Unpack read the same layouts back. Every record
 * body goes through Encode and Decode, so both sides depend on CMN.Utils packing a dictionary the
 * same way. Unpacking ICD codes, Medicaid providers and medication lists replaces shared static
 * collections rather than returning new ones.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Common;
using CMN;


namespace SELRABEX
{
    public class DataTransfer
    {

       /// <summary>
       /// Parses the text as an XML fragment and hands each known section to its own reader method,
       /// which consumes nodes up to that section's closing tag; unknown elements are skipped. rc
       /// is reassigned by each section, so the value returned is the last section's result, and a
       /// string with none of these sections returns true.
       /// </summary>
       public static bool UnpackDB(string xml )
       {
          bool rc = true;

          XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Element, null);
          // A null resolver keeps the reader from fetching external DTDs or entities named in the
          // text.
          reader.XmlResolver = null;

          while (reader.Read())
          {
             if (reader.NodeType == XmlNodeType.EndElement)
                continue;
             switch (reader.Name)
             {
             case "icd":
                rc = UnpackICD(reader);
                break;
             case "medicaid_providers":
                rc = UnpackMedicaidProviders(reader);
                break;
             case "medication":
                rc = UnpackStringList(reader, MedicationRecord.Medications);
                break;
             case "drugdose":
                rc = UnpackStringList(reader, MedicationRecord.DrugDose);
                break;
             case "frequency":
                rc = UnpackStringList(reader, MedicationRecord.Frequency);
                break;
             }
          }
          reader.Close();
          return rc;
       }

       /// <summary>
       /// Writes name/content pairs as produced by PackDB, PackClients and Schedule.Pack: even
       /// indexes hold relative file names and the following odd index holds the text. Each target
       /// is resolved to a full path and must stay under folder, so a name such as "..\\x.db" stops
       /// the loop with err set. Files written before that point remain on disk.
       /// </summary>
       public static bool SavePacked(string[] lines, ref string err, string folder)
       {
          bool rc = true;
          // The trailing separator makes the prefix test match only whole folder names, so a
          // sibling folder such as "data2" does not pass for "data".
          string root = Path.GetFullPath(folder + "\\");
          for (int i = 0; i < lines.Length; i += 2)
          {
             string fileName = folder + "\\" + lines[i];
             if (!Path.GetFullPath(fileName).StartsWith(root, StringComparison.OrdinalIgnoreCase))
             {
                err = "Invalid file name: " + lines[i];
                return false;
             }
             FileInfo fi = new FileInfo(fileName);
             // Creates any subfolders named inside the relative file name before writing.
             Directory.CreateDirectory(fi.DirectoryName);
             File.WriteAllText(fileName, lines[i + 1]);
          }
          return rc;
       }


       /// <summary>
       /// Clears the target list, then adds the base64-decoded text of each name element until it
       /// reaches the closing tag matching the one the reader started on; this is the inverse of
       /// PackStringList.
       /// </summary>
       static bool UnpackStringList(XmlTextReader reader, List<string> result)
       {
          result.Clear();
          string tag = reader.Name;
          while (reader.Read())
          {
             if (reader.Name == tag && reader.NodeType == XmlNodeType.EndElement)
                break;
             if (reader.Name == "name")
                result.Add(Utils.Pack.FromBase64(reader.ReadString()));
          }
          return true;
       }

       /// <summary>
       /// Rebuilds the shared ICDCode.Codes registry from code elements, keyed by each decoded
       /// code, so a later duplicate code replaces the earlier one. A failed Decode returns false,
       /// and the registry then holds only the codes read so far.
       /// </summary>
       static bool UnpackICD(XmlTextReader reader)
       {
          ICDCode.Clear();
          while (reader.Read())
          {
             if (reader.Name == "icd" && reader.NodeType == XmlNodeType.EndElement)
                break;
             if (reader.Name == "code")
             {
                ICDCode c = new ICDCode();
                if (!Decode(reader.ReadString(), c.DbValues))
                   return false;
                ICDCode.Codes[c.Code] = c;
             }
          }
          return true;
       }

       /// <summary>
       /// Collects providers in a local list and calls MedicaidProvider.init only after the closing
       /// tag, so a failed Decode returns false before init is reached. A missing id attribute
       /// converts to 0.
       /// </summary>
       static bool UnpackMedicaidProviders(XmlTextReader reader)
       {
          List<Billing.MedicaidProvider> list = new List<Billing.MedicaidProvider>();

          while (reader.Read())
          {
             if (reader.Name == "medicaid_providers" && reader.NodeType == XmlNodeType.EndElement)
                break;
             if (reader.Name == "provider")
             {
                Billing.MedicaidProvider p = new Billing.MedicaidProvider();
                p.Id = Convert.ToUInt32(reader.GetAttribute("id"));
                if (!Decode(reader.ReadString(), p.DbValues))
                   return false;
                list.Add(p);
             }
          }
          Billing.MedicaidProvider.init(list.ToArray());
          return true;
       }

       /// <summary>
       /// Appends one pair per client that has a 12-character Medicaid number: the file name is
       /// that number plus ".kdc" and the content is EncodeClient's XML. Other clients are skipped
       /// without notice. An exception stops the loop with its message in err, and pairs already
       /// appended stay in result.
       /// </summary>
       public static bool PackClients(Sql.BaseObject<Client>.List_t clients, ref string err, List<string> result)
       {
          try
          {
             foreach (Client c in clients)
             {
                if (c.Medicaid == null || c.Medicaid.Length != 12)
                   continue;
                string fileName = c.Medicaid + ".kdc";
                result.Add(fileName);
                result.Add(EncodeClient(c));
             }
          }
          catch (Exception e)
          {
             err = e.Message;
             return false;
          }
          return true;
       }

       /// <summary>
       /// Example: arr {"a","b"} with tag "drugdose" gives a drugdose element with two name
       /// children, each holding the base64 form of one string, one element per line.
       /// </summary>
       public static string PackStringList(string[] arr, string tag)
       {
          string result = "<" + tag + ">\n";
          foreach (string s in arr)
             result += "<name>" + Utils.Pack.ToBase64(s) + "</name>\n";
          result += "</" + tag + ">\n";
          return result;
       }

       /// <summary>
       /// Reloads ICD codes and medication lists from the open database, then emits a single
       /// "db.db" pair whose sections match the cases in UnpackDB. Medicaid providers are not
       /// reloaded here; whatever MedicaidProvider.All holds at the time is written. If either load
       /// fails, the method returns false without touching result.
       /// </summary>
       public static bool PackDB(ref string err, List<string> result)
       {
          if (!ICDCode.LoadCodes(CMN.Adapt.Open, null))
                return false;

          if (!MedicationRecord.LoadAll(CMN.Adapt.Open))
             return false;

          result.Add("db.db");
          string data_base = "<xml>\n";
          data_base += "<icd>\n";
          foreach (ICDCode c in ICDCode.Codes.Values)
             data_base += "<code>" + DataTransfer.Encode(c.DbValues) + "</code>\n";
          data_base += "</icd>\n";
          data_base += "<medicaid_providers>\n";
          foreach (Billing.MedicaidProvider p in Billing.MedicaidProvider.All.Values)
             data_base += "<provider id='" + p.Id + "'>" + DataTransfer.Encode(p.DbValues) + "</provider>\n";
          data_base += "</medicaid_providers>\n";

          data_base += PackStringList(MedicationRecord.Medications.ToArray() , "medication");
          data_base += PackStringList(MedicationRecord.DrugDose.ToArray() , "drugdose");
          data_base += PackStringList(MedicationRecord.Frequency.ToArray() , "frequency");

          data_base += "</xml>";
          result.Add(data_base);
          return true;
       }

       #region encode / decode

       /// <summary>
       /// Convenience overload for callers that do not need the parsed item back.
       /// </summary>
       static bool AddProfileItem<T>(Client cl, XmlTextReader reader) where T : Common.DataItem, new()
       {
          T t = new T();
          return AddProfileItem<T>(cl, reader, out t);
       }

       /// <summary>
       /// Parses one item from the current reader position and adds it to the client's profile only
       /// when FromXML succeeds; the parse error text is discarded.
       /// </summary>
       static bool AddProfileItem<T>(Client cl, XmlTextReader reader, out T t) where T : Common.DataItem, new()
       {
          t = new T();
          string err = "";
          bool rc = t.FromXML(reader, ref err);
          if (rc)
          {
             cl.Profile.AddItem(t);
          }
          return rc;
       }

       /// <summary>
       /// Expects the reader to be on the profile start tag and returns false otherwise. Each type
       /// element sets the class name used to parse the item elements after it, matching the
       /// Type.Name values written by EncodeProfile. Items under an unlisted type name, or before
       /// any type element, are skipped without failing. Reading stops at the profile closing tag
       /// or at the first item that fails to parse.
       /// </summary>
       static bool DecodeProfile(Client cl, XmlTextReader reader, ref string err)
       {
          bool rc = false;
          if (reader.Name == "profile")
          {
             rc = true;
             string type = null;
             while (reader.Read())
             {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "profile")
                   break;
                switch (reader.Name)
                {
                case "type":
                   type = reader.GetAttribute("name");
                   break;
                case "item":
                   switch (type)
                   {
                   case "Diagnosis":
                      rc = AddProfileItem<Client.Diagnosis>(cl, reader);
                      break;
                   case "EnrollItem":
                      rc = AddProfileItem<Client.EnrollItem>(cl, reader);
                      break;
                   case "MedProfile":
                      rc = AddProfileItem<Client.MedProfile>(cl, reader);
                      break;
                   case "Schedule":
                      rc = AddProfileItem<Client.Schedule>(cl, reader);
                      break;
                   }
                   break;
                }
                if (!rc)
                   break;
             }
          }
          return rc;
       }

       /// <summary>
       /// Fills a new Client from EncodeClient's layout. The root element carries the id attribute
       /// and the base64 record, profile holds data items, and casemanager is decoded into its own
       /// value set stored under the "casemanager" key of DbValues. Decoding stops at the first
       /// failed section. Exceptions from malformed XML or base64 are caught into err; cl is still
       /// assigned and may be partly filled when false is returned.
       /// </summary>
       public static bool DecodeClient(out Client cl , string xml, ref string err)
       {
          cl = new Client();
          try
          {

             bool rc = true;
             XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Element, null);
             reader.XmlResolver = null;
             while (reader.Read())
             {
                if (reader.NodeType == XmlNodeType.EndElement)
                   continue;
                switch (reader.Name)
                {
                case "root":
                   cl.Id = Convert.ToUInt32(reader.GetAttribute("id"));
                   rc = Decode(reader.ReadString(), cl.DbValues);
                   break;
                case "profile":
                   rc = DecodeProfile(cl , reader , ref err);
                   break;
                case "casemanager":
                   Sql.Values r = new Sql.Values();
                   rc = Decode(reader.ReadString(), r);
                   if ( rc )
                      cl.DbValues["casemanager"] = r;
                   break;
                   
                }
                if (!rc)
                   break;
             }
             reader.Close();
             return rc;
          }
          catch (Exception e)
          {
             err = e.Message;
          }
          return false;
       }

       /// <summary>
       /// Packs the field dictionary into bytes with CMN.Utils and wraps them in base64, so the
       /// record can sit as element text without escaping.
       /// </summary>
       public static string Encode(Dictionary<string, object> rec)
       {
          return Convert.ToBase64String(CMN.Utils.PackRecord(rec));
       }

       /// <summary>
       /// Reverses Encode into rec. Convert.FromBase64String throws FormatException on text that is
       /// not valid base64, so callers without a try block pass that exception on.
       /// </summary>
       public static bool Decode(string s, Dictionary<string, object> rec)
       {
          return CMN.Utils.UnpackRecord(rec, Convert.FromBase64String(s));
       }

       /// <summary>
       /// Writes one type element per profile key, named by the key's Type.Name, holding each
       /// item's XML under an item tag; DecodeProfile reads these names back to pick the item
       /// class.
       /// </summary>
       static string EncodeProfile(Client cl)
       {
          string profile = "<profile>\n";
          foreach (Type t in cl.Profile.Keys)
          {
             profile += "<type name='" + t.Name + "'>\n";
             foreach (DataItem item in cl.Profile[t].Items)
                profile += item.ToXML("item");
             profile += "</type>\n";
          }
          profile += "</profile>\n";
          return profile;
       }

       /// <summary>
       /// Builds the per-client document read by DecodeClient; the casemanager element is written
       /// only when the client has a case manager.
       /// </summary>
       public static string EncodeClient(Client cl)
       {
          string result = "<xml>";
          result += "<root id='" + cl.Id + "'>" + Encode(cl.DbValues) + "</root>";
          result += EncodeProfile(cl);
          CaseManager manager = cl.CaseManager;
          if (manager != null)
             result += manager.ToXML("casemanager", "phone,name");
          result += "</xml>";
          return result;
       }
       #endregion

         /// <summary>
         /// A week's SELRABEX and RN visits for a set of clients, along with every employee assigned to
         /// those visits.
         /// </summary>
         public class Schedule
        {
            /// <summary>
            /// Keyed by employee id, so each employee appears once however many visits they have.
            /// </summary>
            public Sql.BaseObject<Employee>.Dict_t Employees = new Sql.BaseObject<Employee>.Dict_t();
            public Sql.BaseObject<RNVisit>.List_t RNList = new Sql.BaseObject<RNVisit>.List_t();
            public Sql.BaseObject<SELRABEXVisit>.List_t SELRABEXList = new Sql.BaseObject<SELRABEXVisit>.List_t();

            /// <summary>
            /// Reads schedule.db from the given dated folder and unpacks it into this instance. A
            /// missing file returns false with err left unchanged, while read or parse exceptions
            /// set err.
            /// </summary>
            public bool Load(DirectoryInfo dateFolder, ref string err)
            {
                try
                {
                    bool rc = true;

                    string file = dateFolder.FullName + "\\schedule.db";
                    if (!File.Exists(file))
                        return false;
                    string sch = File.ReadAllText(file);
                    rc = Unpack(sch);
                    return rc;
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                return false;
            }


            /// <summary>
            /// Adds each employee, pssvisit and rnvisit element to the collections, taking the id
            /// from its attribute and decoding the element's body. Unpacking stops at the first
            /// failed decode and keeps what was added before it. The collections are appended to,
            /// not cleared, so calling this twice on one instance accumulates entries.
            /// </summary>
            public bool Unpack(string xml)
            {
                bool rc = true;
                XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Element, null);
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        continue;
                    switch (reader.Name)
                    {
                        case "employee":
                            Employee em = new Employee();
                            em.Id = Convert.ToUInt32(reader.GetAttribute("id"));
                            rc = DataTransfer.Decode(reader.ReadString(), em.DbValues);
                            if (rc)
                                Employees.Add(em.Id, em);
                            break;
                        case "pssvisit":
                            SELRABEXVisit selrabex = new SELRABEXVisit();
                            selrabex.Id = Convert.ToUInt32(reader.GetAttribute("id"));
                            rc = DataTransfer.Decode(reader.ReadString(), selrabex.DbValues);
                            if (rc)
                                SELRABEXList.Add(selrabex);
                            break;
                        case "rnvisit":
                            RNVisit rn = new RNVisit();
                            rn.Id = Convert.ToUInt32(reader.GetAttribute("id"));
                            rc = DataTransfer.Decode(reader.ReadString(), rn.DbValues);
                            if (rc)
                                RNList.Add(rn);
                            break;
                    }
                    if (!rc)
                        break;
                }
                reader.Close();
                return rc;
            }

            /// <summary>
            /// For each client and each day from DateFrom to DateTo inclusive, collects that day's
            /// SELRABEX and RN visits and looks up each distinct employee once. Example: two
            /// clients over a seven-day week give fourteen Get calls per visit kind, and three
            /// visits by employee 5 produce three visit elements but one employee element. The
            /// output is a single "schedule.db" pair, the same name Load reads.
            /// </summary>
            public static bool Pack(Sql.BaseObject<Client>.List_t clients, WeekAttendance week, ref string err, List<string> result)
            {
                try
                {
                    DataTransfer.Schedule sch = new DataTransfer.Schedule();

                    foreach (Client c in clients)
                    {
                        for (DateTime dt = week.DateFrom; dt <= week.DateTo; dt = dt.AddDays(1))
                        {
                            foreach (SELRABEXVisit selrabex in week.SELRABEX.Get(c.Id, dt, true))
                            {
                                // Visits with EmployeeId 0 are left out, and no employee lookup is
                                // made for them.
                                if (selrabex.EmployeeId == 0)
                                    continue;
                                sch.SELRABEXList.Add(selrabex);
                                if (!sch.Employees.ContainsKey(selrabex.EmployeeId))
                                    sch.Employees[selrabex.EmployeeId] = Employee.Get(selrabex.EmployeeId);
                            }
                            foreach (RNVisit rn in week.RN.Get(c.Id, dt, true))
                            {
                                if (rn.EmployeeId == 0)
                                    continue;
                                sch.RNList.Add(rn);
                                if (!sch.Employees.ContainsKey((rn.EmployeeId)))
                                    sch.Employees[rn.EmployeeId] = Employee.Get(rn.EmployeeId);
                            }
                        }

                    }
                    string schedule_name = "schedule.db";
                    string schedule = "<xml>\n";
                    // Employees are written first, then SELRABEX visits as pssvisit elements, then
                    // RN visits; Unpack accepts them in any order.
                    foreach (Employee em in sch.Employees.Values)
                    {
                        schedule += "<employee id='" + em.Id + "'>" + Encode(em.DbValues) + "</employee>\n";
                    }

                    foreach (SELRABEXVisit selrabex in sch.SELRABEXList)
                    {
                        schedule += "<pssvisit id='" + selrabex.Id + "'>" + Encode(selrabex.DbValues) + "</pssvisit>\n";
                    }

                    foreach (RNVisit rn in sch.RNList)
                    {
                        schedule += "<rnvisit id='" + rn.Id + "'>" + Encode(rn.DbValues) + "</rnvisit>\n";
                    }

                    schedule += "</xml>";
                    result.Add(schedule_name);
                    result.Add(schedule);
                    
                }
                catch (Exception e)
                {
                    err = e.Message;
                    return false;
                }
                return true;
            }
        }
    }
}
