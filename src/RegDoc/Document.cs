/*
 * RegDoc.Document: a client's document of a type (regdoc_documents): the date it was received
 * and its field values (Data), kept packed in the data column. The package rule: a package is
 * uncompleted while one of its types has no document, or that document lacks a required value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RegDoc
{
    public class Document : Sql.IdObject<Document>
    {
        /// <summary>
        /// The field values of a document, by field name.
        /// </summary>
        public class Fields : Sql.BaseObject<Fields>
        {
        }

        /// <summary>
        /// Documents by client, then by received date (oldest first).
        /// </summary>
        public class ClientDict_t : Dictionary<uint, SortedDictionary<DateTime, List_t>>
        {
        }

        private Fields data_ = new Fields();

        protected override string DBTable()
        {
            return "regdoc_documents";
        }

        public Document() { }

        public Document(uint client, DocType type, DateTime received)
        {
            set("client", client);
            set("type", type.Id);
            Received = received;
        }

        public override bool Read(IDataReader r)
        {
            bool ok = ReadAllMembers(r);
            byte[] b = get("data") as byte[];
            if (b != null) CMN.Utils.UnpackRecord(data_.DbValues, b);
            return ok;
        }

        public uint ClientId { get { return getUInt("client"); } }
        public DocType DocumentType { get { return DocType.Get(getUInt("type")); } }
        public Fields Data { get { return data_; } }

        public DateTime Received
        {
            get { DTime d = getDate("received"); return d == null ? DateTime.MinValue : d.Date.Date; }
            set { set("received", new DTime(value)); }
        }

        public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            set("data", CMN.Utils.PackRecord(data_.DbValues, null));
            return DBSave(conn, tran, ref err);
        }

        /// <summary>
        /// True when the document has every required field of its type.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                if (get("received") == null || DocumentType == null) return false;
                foreach (DocTypeField f in DocumentType.FieldTypes.Values)
                {
                    if (f.Required && (f.Type == "date" ? data_.getDate(f.Name) == null : data_.getString(f.Name).Trim().Length == 0)) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The documents of the types named by codes (all types when null), received on or after
        /// from (when given), of one client (all when 0).
        /// </summary>
        public static bool LoadDocuments(IDbConnection conn, ClientDict_t result, string[] codes, DTime from, uint client)
        {
            string s = "select d.* from regdoc_documents d join regdoc_types t on t.id = d.type where 1=1";
            IDbCommand cmd = SqlMacros.QueryCommand("", conn);
            if (codes != null)
            {
                s += " and t.code in (" + string.Join(",", codes.Select((c, i) => "@c" + i).ToArray()) + ")";
                for (int i = 0; i < codes.Length; i++) cmd.With("@c" + i, codes[i]);
            }
            if (from != null) { s += " and d.received >= @from"; cmd.With("@from", from.Date); }
            if (client != 0) { s += " and d.client = @client"; cmd.With("@client", client); }
            cmd.CommandText = s + " order by d.received, d.id";
            List_t l = new List_t();
            if (!LoadList(cmd, l)) return false;
            foreach (Document d in l)
            {
                if (!result.ContainsKey(d.ClientId)) result[d.ClientId] = new SortedDictionary<DateTime, List_t>();
                if (!result[d.ClientId].ContainsKey(d.Received)) result[d.ClientId][d.Received] = new List_t();
                result[d.ClientId][d.Received].Add(d);
            }
            return true;
        }

        /// <summary>
        /// A package is complete when each of its types has a complete document among docs.
        /// </summary>
        public static bool IsPackageComplete(DocType package, IEnumerable<Document> docs)
        {
            foreach (DocType t in package.Members)
            {
                if (!docs.Any(d => d.getUInt("type") == t.Id && d.IsComplete)) return false;
            }
            return true;
        }

        /// <summary>
        /// The date of the client's first uncompleted package of the subgroup: the earliest received
        /// date of its documents, else the client's enrollment date, else today. Null when every
        /// package is complete.
        /// </summary>
        public static DTime FirstUncomplitedPackage(IDbConnection conn, uint client, DocType.SubGroup subgroup)
        {
            ClientDict_t dict = new ClientDict_t();
            if (!LoadDocuments(conn, dict, null, null, client)) return null;
            List<Document> docs = dict.ContainsKey(client) ? dict[client].Values.SelectMany(l => l).ToList() : new List<Document>();
            foreach (DocType p in DocType.Packages(subgroup))
            {
                if (IsPackageComplete(p, docs)) continue;
                List<uint> types = p.Members.Select(t => t.Id).ToList();
                Document first = docs.FirstOrDefault(d => types.Contains(d.getUInt("type")) && d.get("received") != null);
                if (first != null) return new DTime(first.Received);
                Client c = Client.Get(client);
                DTime enroll = c == null ? null : c.EnrollDate();
                return enroll ?? DTime.Today;
            }
            return null;
        }
    }

    /// <summary>
    /// The document checks: each checker loads the documents it looks at and tells which need
    /// attention.
    /// </summary>
    public class Searcher
    {
        public abstract class Checker
        {
            public delegate string ClientNameHandler(uint client);
            public delegate bool ClientIsActiveHandler(uint client, DateTime date);

            public static ClientNameHandler ClientName = null;
            public static ClientIsActiveHandler ClientIsActive = null;

            protected string code_;

            public string Title { get; private set; }

            public Checker(string title, string code)
            {
                Title = title;
                code_ = code;
            }

            public abstract bool Load(IDbConnection conn, Document.List_t result);
            public abstract bool Check(Document doc, ref string description);
        }

        /// <summary>
        /// The documents of a client (all clients when 0) that the checkers flag, with their
        /// descriptions.
        /// </summary>
        public static Dictionary<uint, string> Run(IDbConnection conn, Checker[] checkers, uint client)
        {
            Dictionary<uint, string> flagged = new Dictionary<uint, string>();
            foreach (Checker c in checkers)
            {
                Document.List_t docs = new Document.List_t();
                if (!c.Load(conn, docs)) continue;
                foreach (Document d in docs)
                {
                    string description = "";
                    if ((client == 0 || d.ClientId == client) && c.Check(d, ref description))
                        flagged[d.Id] = flagged.ContainsKey(d.Id) ? flagged[d.Id] + "; " + description : description;
                }
            }
            return flagged;
        }
    }
}
