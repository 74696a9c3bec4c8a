using System;
using System.Xml;
using System.Data;
using System.Security;
using Sql;

public class DistanceRequest
{
	private WebRobotRequest request_ = new WebRobotRequest();
	private string source_ = "";
	private string dest_ = "";
	private string result_ = "";

	public	DistanceRequest(WebRobotRequest	r)
	{
		request_ = r;
	}
	public bool ParseRequest()
	{
		bool	ret = false;

		XmlTextReader xmlReader = new XmlTextReader(Request.RequestXml, XmlNodeType.Document, null);
		xmlReader.XmlResolver = null;

		while (xmlReader.Read())
			if (xmlReader.Name == "TODO")
			{
				Request.UID = xmlReader.GetAttribute("uid");
				Request.Type = xmlReader.GetAttribute("type");
				source_ = xmlReader.GetAttribute("source");
				dest_ = xmlReader.GetAttribute("dest");
				if (request_.Type == "distance")
				{
					ret = true;
				}
				break;
			}
		xmlReader.Close();
		return ret;
	}

	public string Source { get { return source_; } }
	public string Dest { get { return dest_; } }

	/// <summary>
	/// Each end becomes "address, city", joined with a comma and a space.
	/// </summary>
	public DistanceRequest(string addr1, string city1,
			string addr2, string city2)
	{
			source_ = addr1 + ", " + city1;
			dest_ = addr2 + ", " + city2;
	}

	public void Save()
	{
		request_.RequestXml = string.Format("<?xml version=\"1.0\"?>"
				+ "<TODO type='distance' "
				+ "uid='{0}' "
				+ "source='{1}' dest='{2}' "
				+ "></TODO>",			request_.UID,
				SecurityElement.Escape(source_), SecurityElement.Escape(dest_));
	}

	public WebRobotRequest Request
	{
		get
		{
			return	request_;
		}
	}

	/// <summary>
	/// Deleting before inserting keeps one row per ordered address pair, and this runs inside the
	/// caller's transaction. It always returns true, so any failure surfaces only as an exception.
	/// </summary>
	public bool Save(IDbConnection conn, IDbTransaction tran)
	{
		string cmd = "delete from distances where address1={0} and address2={1};" +
			"insert into distances(address1,address2,distance) values({0},{1},{2});";
		cmd = string.Format(cmd, SqlMacros.SqlValue(source_), SqlMacros.SqlValue(dest_), SqlMacros.SqlValue(result_));
		SqlMacros.QueryCommand(cmd, conn, tran).ExecuteNonQuery();
		return true;
	}
}
