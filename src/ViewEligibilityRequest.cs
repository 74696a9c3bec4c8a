using System;
using System.Xml;
using System.Data;
using GHP;
using Sql;

public class ViewEligibilityRequest
{
	private WebRobotRequest request_ = new WebRobotRequest();
	private string memberID_ = "";
	private string provider_ = "";
	private Eligibility el_ = null;

	public	ViewEligibilityRequest(WebRobotRequest	r)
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
				memberID_ = xmlReader.GetAttribute("memberID");
				provider_ = xmlReader.GetAttribute("providerID");

				if (request_.Type == "view_eligibility")
				{
					ret = true;
				}
				break;
			}
		xmlReader.Close();
		return ret;
	}

	public string MemberID { get { return memberID_; } }

	/// <summary>
	/// The UID keeps the value the new WebRobotRequest gives it, with no provider suffix.
	/// </summary>
	public ViewEligibilityRequest(string memberID, string provider)
	{
		memberID_ = memberID;
		provider_ = provider;
	}

	public void Save()
	{
		request_.RequestXml = string.Format("<?xml version=\"1.0\"?>"
				+ "<TODO type='view_eligibility' "
				+ "uid='{0}' "
				+ "memberID='{1}' "
				+ "providerID='{2}'"
				+ "></TODO>",			request_.UID, memberID_, provider_);
	}

	public WebRobotRequest Request
	{
		get
		{
			return	request_;
		}
	}

	/// <summary>
	/// Returns false when there is no eligibility result. Otherwise the result of Eligibility.Save
	/// in the caller's transaction is returned.
	/// </summary>
	public bool Save(IDbConnection conn, IDbTransaction tran)
	{
		return el_ != null && el_.Save(conn, tran);
	}
}
