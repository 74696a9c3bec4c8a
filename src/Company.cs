/*
 * Holds the company's name, phones, fax and address as static settable strings, with separate
 * SELRABEX variants, and builds a map address from them.
 */
using CMN;

public class Company
{
    public static string Facility = "selrabex";
    public static string TransportManager = "";
    public static string TransportManagerPhone = "";

    public static string Name = "Northfield Care Group of Springfield, LLC";
    public static string SELRABEXName = "Northfield Care Group, LLC / PCS Department";
    public static string Phone = "(555)010-0100";
    public static string SELRABEXPhone = "(555)010-0101";
    public static string Fax = "(555)010-0102";
    public static string SELRABEXFax = "(555)010-0103";
    public static string Address = "100 Example Street";
    public static string City = "Springfield";
    public static string State = "GA";
    public static string Zip = "00000";
    /// <summary>
    /// Built anew on each read, so later changes to Address, City, State or Zip show up; parts are
    /// joined as street, city, then state and zip.
    /// </summary>
    public static Common.MapAddress MapAddress { get { return new Common.MapAddress(Name, Address + ", " + City + ", " + State + " " + Zip); } }
}
