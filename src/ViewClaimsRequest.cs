using System;
using System.Xml;
using Sql;

public class ViewClaimsRequest
{
	private WebRobotRequest request_ = new WebRobotRequest();
	private string providerId_ = "";
	private string memberID_ = "";
	private string tcn_ = "";
	private DTime dFrom_ = null;
	private DTime dTo_ = null;

	public	ViewClaimsRequest(WebRobotRequest	r)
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
				tcn_ = xmlReader.GetAttribute("tcn");
				providerId_ = xmlReader.GetAttribute("providerID");

				string date = xmlReader.GetAttribute("fromDate");
				dFrom_ = DTime.fromMMddyyyy(date, "/");

				date = xmlReader.GetAttribute("throughDate");
				dTo_ = DTime.fromMMddyyyy(date, "/");

				// The fields are filled whatever the type is, so only the return value shows
				// whether this was a view_claims request.
				if (request_.Type == "view_claims")
				{
					ret = true;
				}
				break;
			}
		xmlReader.Close();
		return ret;
	}
	public string ProviderId { get { return providerId_; } }
	public string MemberID { get { return memberID_; } }
	public string TCN { get { return tcn_; } }
	public DTime StartDate { get { return dFrom_; } }
	public DTime ThroughDate 
	{ 
		get 
		{
			return dTo_;
		} 
	}

	/// <summary>
	/// The UID becomes the GUID followed by "_" and the provider id, for example
	/// "&lt;guid&gt;_123".
	/// </summary>
	public ViewClaimsRequest(string memberID, string tcn,
			DTime from,
			DTime to,
		string providerId)
	{
		dFrom_ = from;
		dTo_ = to;
		tcn_ = tcn;
		memberID_ = memberID;
		providerId_ = providerId;
		request_.UID += "_" + providerId_;
	}

	/// <summary>
	/// Must run after the fields are set and before the request is queued, because RequestXml stays
	/// empty until then. Values are placed unchanged between single quotes.
	/// </summary>
	public void Save()
	{
		request_.RequestXml = string.Format("<?xml version=\"1.0\"?>"
				+ "<TODO type='view_claims' "
				+ "uid='{0}' "
				+ "memberID='{1}' "
				+ "tcn='{2}' "
				+ "fromDate='{3}' "
				+ "throughDate='{4}' "
				+ "providerID='{5}'"
				+ "></TODO>",			request_.UID, 
				memberID_, tcn_,
				DTime.ToMMddyyyy(dFrom_, "/"), 
				DTime.ToMMddyyyy(dTo_, "/"), 
				providerId_
				);
	}

	public WebRobotRequest Request
	{
		get
		{
			return	request_;
		}
	}
}
