/*
 * The ICD-10 codes of a client's diagnosis, kept as text in client_diagnosis.icd10: one code a
 * line, "CODE - Description", a leading '*' marking a billing code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELBELIA.DomainModel.Common
{
    public class ClientICD10
    {
        public string PointCode;
        public string Name;
        public bool Billing;

        public string Code
        {
            get { return PointCode; }
        }

        public string FullName
        {
            get { return Name.Length > 0 ? PointCode + " - " + Name : PointCode; }
        }

        public override string ToString()
        {
            return (Billing ? "*" : "") + FullName;
        }
    }
}

namespace TELBELIA.Persistence.Common
{
    using TELBELIA.DomainModel.Common;

    public class ClientICD10Facade
    {
        /// <summary>
        /// The codes of the text, in order; blank lines are skipped.
        /// </summary>
        public static ClientICD10[] FromString(string text, bool skipEmpty)
        {
            List<ClientICD10> list = new List<ClientICD10>();
            foreach (string line in (text ?? "").Split(new char[] { '\n', '\r', ';' }))
            {
                string s = line.Trim();
                if (s.Length == 0 && skipEmpty) continue;
                ClientICD10 c = new ClientICD10();
                c.Billing = s.StartsWith("*");
                s = s.TrimStart('*').Trim();
                int i = s.IndexOf(" - ", StringComparison.Ordinal);
                c.PointCode = i < 0 ? s : s.Substring(0, i).Trim();
                c.Name = i < 0 ? "" : s.Substring(i + 3).Trim();
                list.Add(c);
            }
            return list.ToArray();
        }

        public static string ToString(IEnumerable<ClientICD10> codes)
        {
            return string.Join("\n", codes.Select(c => c.ToString()).ToArray());
        }
    }
}
