/*
 * Supplies the local pieces of document searching: client name and activity lookups through
 * Client.Get, three date-based checkers, and the package list for a subgroup. Checkers installs
 * the two lookups into RegDoc.Searcher.Checker's static hooks before returning the checkers, so
 * the checkers' active-client test works only once it has run. Each checker's Load gathers one
 * document set per client from the database, and Check then flags a document whose date field is
 * missing or due, writing a message into description.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRABEX
{
  public class RegDocLocal
  {
    public enum DocTypes : int
    {
      ReevalZenratro = 1,
      ReevalFaith = 2,
    }


    public static string ClientName(uint id)
    {
      Client c = Client.Get(id);
      // Falls back to "???" when no client has this id.
      return c == null ? "???" : c.FullName;
    }

    public static bool ClientIsActive(uint id, DateTime dt)
    {
      Client c = Client.Get(id);
      // An unknown client counts as inactive; the same date is passed as both bounds of the
      // activity check.
      return c == null ? false : c.IsActive(dt, dt);
    }

    public static RegDoc.Searcher.Checker[] Checkers()
    {
      // Each hook is set only while still null, so any handler assigned earlier is kept.
      if (RegDoc.Searcher.Checker.ClientName == null) RegDoc.Searcher.Checker.ClientName = ClientName;
      if (RegDoc.Searcher.Checker.ClientIsActive == null) RegDoc.Searcher.Checker.ClientIsActive = ClientIsActive;

      List<RegDoc.Searcher.Checker> checkers = new List<RegDoc.Searcher.Checker>();
      checkers.Add(new AppendixFExpired());
      checkers.Add(new CarePathExpired());
      checkers.Add(new MemberVersionExpired());
      return checkers.ToArray();
    }

    public static RegDoc.DocType[] Packages(uint client, RegDoc.DocType.SubGroup subgroup)
    {
      RegDoc.DocType.List_t ret = new RegDoc.DocType.List_t();
      // Copies every package type of the subgroup into a fresh array.
      foreach (var d in RegDoc.DocType.Packages(subgroup))
      {
        ret.Add(d);
      }
      return ret.ToArray();
    }
    //----------------------
    private class AppendixFExpired : RegDoc.Searcher.Checker
    {
      private string nm_;   // Name of field containg certified date
      public AppendixFExpired()
        : base("Appendix F certification will expired less then 45 days", "app_f") { nm_ = "certified"; }

      /// <summary>
      /// Loads all documents of this checker's code, then keeps for each client only the documents
      /// under its last date key; Enumerable.Last throws if a client's inner collection is empty.
      /// </summary>
      public override bool Load(System.Data.IDbConnection conn, RegDoc.Document.List_t result)
      {
        RegDoc.Document.ClientDict_t list = new RegDoc.Document.ClientDict_t();
        bool ret = RegDoc.Document.LoadDocuments(conn, list, new string[] { code_ }, null, 0);
        if (ret)
        {
          foreach (uint cl in list.Keys)
          {
            DateTime last = list[cl].Keys.Last();
            result.AddRange(list[cl][last]);
          }
        }
        return ret;
      }

      /// <summary>
      /// Flags a document when the certified date is missing or earlier than 45 days from today.
      /// For example, a date 30 days ahead is earlier than the limit, so the document is flagged
      /// with its expiry date. Documents of another type, a certified field that is absent or not
      /// of type date, and clients not active on the limit date are never flagged.
      /// </summary>
      public override bool Check(RegDoc.Document doc, ref string description)
      {
        if (doc.DocumentType.Code != code_) return false;
        RegDoc.DocTypeField df = doc.DocumentType.FieldTypes.ContainsKey(nm_) ? doc.DocumentType.FieldTypes[nm_] : null;
        if (df == null || df.Type != "date") return false;

        DateTime d3 = DateTime.Today.AddDays(45);
        if (ClientIsActive != null && !ClientIsActive(doc.ClientId, d3)) return false;
        DTime d = doc.Data.getDate(nm_);
        if (d == null || d.Date < d3)
        {
          if (d != null)
          {
            description = String.Format("'{0}' will expire {1}", df.Title, DTime.ToMMddyyyy(d, "/"));
          }
          else
          {
            description = String.Format("'{0}' not inputed ", df.Title);
          }
          return true;
        }
        return false;
      }
    }

    private class CarePathExpired : RegDoc.Searcher.Checker
    {
      private string nm_;
      public CarePathExpired()
        : base("PCP Signature in Care Path due in 90 days", "care_path") { nm_ = "pcp_date"; }

      public override bool Load(System.Data.IDbConnection conn, RegDoc.Document.List_t result)
      {
        RegDoc.Document.ClientDict_t list = new RegDoc.Document.ClientDict_t();
        bool ret = RegDoc.Document.LoadDocuments(conn, list, new string[] { code_ }, null, 0);
        if (ret)
        {
          foreach (uint cl in list.Keys)
          {
            DateTime last = list[cl].Keys.Last();
            result.AddRange(list[cl][last]);
          }
        }
        return ret;
      }

      /// <summary>
      /// Flags a document only when pcp_date is still empty and today is past Received plus 90
      /// days. For example, a document received 100 days ago passed its limit 10 days ago and is
      /// flagged. A filled date is never flagged, however late it is. The message shows the
      /// received date, not the limit.
      /// </summary>
      public override bool Check(RegDoc.Document doc, ref string description)
      {
        if (doc.DocumentType.Code != code_) return false;
        RegDoc.DocTypeField df = doc.DocumentType.FieldTypes.ContainsKey(nm_) ? doc.DocumentType.FieldTypes[nm_] : null;
        if (df == null || df.Type != "date") return false;

        DateTime d3 = doc.Received.AddDays(90);
        if (ClientIsActive != null && !ClientIsActive(doc.ClientId, d3)) return false;
        DTime d = doc.Data.getDate(nm_);
        if (d == null && DateTime.Now.Date > d3)
        {
          description = String.Format("'{0}' due after {1}", df.Title, DTime.ToMMddyyyy(doc.Received, "/"));
          return true;
        }
        return false;
      }
    }

    private class MemberVersionExpired : RegDoc.Searcher.Checker
    {
      private string nm_;
      public MemberVersionExpired()
        : base("Client's Signature in Member Version due in 60 days", "member_version") { nm_ = "member_date"; }

      public override bool Load(System.Data.IDbConnection conn, RegDoc.Document.List_t result)
      {
        RegDoc.Document.ClientDict_t list = new RegDoc.Document.ClientDict_t();
        bool ret = RegDoc.Document.LoadDocuments(conn, list, new string[] { code_ }, null, 0);
        if (ret)
        {
          foreach (uint cl in list.Keys)
          {
            DateTime last = list[cl].Keys.Last();
            result.AddRange(list[cl][last]);
          }
        }
        return ret;
      }

      /// <summary>
      /// Works like the care path check, but on member_date with a limit of 60 days after Received.
      /// For example, a document received 61 days ago with no member date is flagged. The client
      /// must also be active on the limit date.
      /// </summary>
      public override bool Check(RegDoc.Document doc, ref string description)
      {
        if (doc.DocumentType.Code != code_) return false;
        RegDoc.DocTypeField df = doc.DocumentType.FieldTypes.ContainsKey(nm_) ? doc.DocumentType.FieldTypes[nm_] : null;
        if (df == null || df.Type != "date") return false;

        DateTime d3 = doc.Received.AddDays(60);
        if (ClientIsActive != null && !ClientIsActive(doc.ClientId, d3)) return false;
        DTime d = doc.Data.getDate(nm_);
        if (d == null && DateTime.Now.Date > d3)
        {
          description = String.Format("'{0}' due after {1}", df.Title, DTime.ToMMddyyyy(doc.Received, "/"));
          return true;
        }
        return false;
      }
    }
  }
}
