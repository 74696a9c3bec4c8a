/*
 * Maps doctors rows to objects, reading only the columns named in a static member-to-column table
 * built once by the static constructor. LoadDoctors replaces the static doctor list, which Find
 * and Doctors read.
 */
using System.Data;
using System.Collections.Generic;
using Sql;

public class Doctor : IdObject<Doctor>
{
	static Dictionary<string,string> memberFields = null;

	/// <summary>
	/// Does nothing and reports success.
	/// </summary>
	public override bool InitMembers(IDbConnection conn,IDbTransaction tran)
	{
		return true;
	}

	public override bool Read(IDataReader r)
	{
		return ReadMembers(r,memberFields);
	}

	static Doctor()
	{
		InitFieldNames();
	}

	static private void InitFieldNames()
	{
		memberFields = new Dictionary<string, string>();
		memberFields.Add("Name","name");
		memberFields.Add("Phone","phone");
		memberFields.Add("Fax","fax");
		memberFields.Add("PhoneExt","phoneext");
		memberFields.Add("FaxExt","faxext");
		memberFields.Add("Upin","upin");
		memberFields.Add("Address","address");
	}

	public static string FieldName(string memberName)
	{
		// An unknown member name gives an empty string instead of throwing.
		return memberFields.ContainsKey(memberName) ? memberFields[memberName] : "";
	}

	private static Sql.BaseObject<Doctor>.List_t doctors_ = null;

	public static bool LoadDoctors(IDbConnection conn,IDbTransaction tran)
	{
        doctors_ = new BaseObject<Doctor>.List_t();
		return LoadList<Doctor>(SqlMacros.QueryCommand("select * from doctors", conn, tran),doctors_);
	}

	/// <summary>
	/// Linear scan; returns null when no id matches. Needs LoadDoctors first, since the list is
	/// null until then.
	/// </summary>
	public static Doctor Find(uint id)
	{
		foreach (var d in Doctors) {
			if (d.id_ == id) {
				return d;
			}
		}
		return null;
	}

	public Doctor() { }

	public static Sql.BaseObject<Doctor>.List_t Doctors {
		get { return doctors_; }
	}
}
