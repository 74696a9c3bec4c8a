/*
 * Billing: the Medicaid providers (the programs a client is enrolled in), read from the
 * medicaid_providers table, and the ICD-10 switch date of billed services.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TELBELIA.DomainModel.Billing
{
    public enum MedicaidProviderType
    {
        AGENCY = 0,
        EMPLOYEE = 1,
        HHA = 2,
        OP = 3,
        SA = 4,
        ICF_IID = 5,
        CCNF = 6,
        DayCare = 7
    }
}

namespace Billing
{
    public class MedicaidProvider : Sql.IdObject<MedicaidProvider>
    {
        private static Dict_t all_ = null;

        protected override string DBTable()
        {
            return "medicaid_providers";
        }

        /// <summary>
        /// Every provider by id, loaded on first use.
        /// </summary>
        public static Dict_t All
        {
            get
            {
                if (all_ == null) Load(DBUtils.OpenConnection, null);
                return all_;
            }
        }

        public static bool Load(IDbConnection conn, IDbTransaction tran)
        {
            Dict_t all = new Dict_t();
            bool ok = LoadDict(SqlMacros.QueryCommand("select * from medicaid_providers order by alias", conn, tran), all);
            all_ = all;
            return ok;
        }

        /// <summary>
        /// Replaces the providers with the list (an imported set), by id.
        /// </summary>
        public static void init(MedicaidProvider[] list)
        {
            Dict_t all = new Dict_t();
            foreach (MedicaidProvider p in list) all[p.Id] = p;
            all_ = all;
        }

        public static MedicaidProvider FindByDBId(uint id)
        {
            MedicaidProvider p;
            return All.TryGetValue(id, out p) ? p : null;
        }

        public uint DBId { get { return Id; } }
        public string Alias { get { return getString("alias"); } }
        public string ProviderId { get { return getString("provider_id"); } }
        public string Name { get { return getString("name"); } }
        public string City { get { return getString("city"); } }
        public string Address { get { return getString("address"); } }
        public string OldAlias { get { return getString("old_alias"); } }
        public string[] Phones { get { return List("phones"); } }
        public string[] Faxes { get { return List("faxes"); } }

        // a column of comma-separated values
        private string[] List(string column)
        {
            return getString(column).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public TELBELIA.DomainModel.Billing.MedicaidProviderType ProviderType
        {
            get { return (TELBELIA.DomainModel.Billing.MedicaidProviderType)getInt("type"); }
        }

        public string TypeName
        {
            get { return ProviderType.ToString(); }
        }

        public override string ToString()
        {
            return Alias;
        }
    }

    public class ServiceEvent
    {
        /// <summary>
        /// Services from this day on are coded with ICD-10.
        /// </summary>
        public static DateTime ICD10Date = new DateTime(2015, 10, 1);
    }
}
