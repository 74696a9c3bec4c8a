/*
 * A pharmacy as the pharmacy picker lists it: a row of the pharmacy table.
 */
namespace TELBELIA.DomainModel.PCS
{
    public class Pharmacy : Sql.IdObject<Pharmacy>
    {
        protected override string DBTable() { return "pharmacy"; }

        public string Name { get { return getString("name"); } }
        public string Phone { get { return getString("phone"); } }
    }
}
