/*
 * Represents a "ghp_reports" task, whose XML carries only the uid and type. The parameterless
 * constructor keeps its own new WebRobotRequest for building a task, and the other constructor
 * wraps a received one for ParseRequest.
 */
using System;
using System.Xml;
using System.Data;
using GHP;
using Sql;
using System.Xml.XPath;

public class LoadGHPReportsRequest
{
	private WebRobotRequest request_ = new WebRobotRequest();

	public	LoadGHPReportsRequest(WebRobotRequest	r)
	{
		request_ = r;
	}
	public LoadGHPReportsRequest()
	{}
	public bool ParseRequest()
	{
		bool ret = false;

		XmlTextReader xmlReader = new XmlTextReader(Request.RequestXml, XmlNodeType.Document, null);
		xmlReader.XmlResolver = null;

		while (xmlReader.Read())
			if (xmlReader.Name == "TODO")
			{
				Request.UID = xmlReader.GetAttribute("uid");
				Request.Type = xmlReader.GetAttribute("type");

				if (request_.Type == "ghp_reports")
				{
					ret = true;
				}
				break;
			}
		xmlReader.Close();
		return ret;
	}

	public void Save()
	{
		request_.RequestXml = string.Format("<?xml version=\"1.0\"?>"
				+ "<TODO type='ghp_reports' "
				+ "uid='{0}'"
				+ "></TODO>", request_.UID);
	}

	public WebRobotRequest Request
	{
		get
		{
			return request_;
		}
	}

	/// <summary>
	/// Nothing is written to the database, and the result is always true.
	/// </summary>
	public bool Save(IDbConnection conn, IDbTransaction tran)
	{
		return true;
	}
}
