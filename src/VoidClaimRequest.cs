using System;
using System.Xml;
using Sql;


public class VoidClaimRequest
{
	private WebRobotRequest request_ = new WebRobotRequest();
	private ulong tcn_ = 0;
	private string providerId_ = "";

	public VoidClaimRequest(WebRobotRequest r)
	{
		request_ = r;
	}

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
				// Convert.ToUInt64 gives 0 for a missing attribute and throws FormatException for
				// non-numeric text. That exception is not caught here, and neither is malformed
				// XML.
				tcn_ = Convert.ToUInt64(xmlReader.GetAttribute("tcn"));
				providerId_ = xmlReader.GetAttribute("providerID");

				if (request_.Type == "void_claim")
				{
					ret = true;
				}
				break;
			}
		xmlReader.Close();
		return ret;
	}

	public ulong TCN
	{
		get { return tcn_; }
	}

	public string ProviderId
	{
		get { return providerId_; }
	}

	/// <summary>
	/// The UID is suffixed with "_" and the provider id, as for the other claim tasks.
	/// </summary>
	public VoidClaimRequest(ulong tcn, string providerId)
	{
		tcn_ = tcn;
		providerId_ = providerId;
		request_.UID += "_" + providerId_;
	}

	public void Save()
	{
		request_.RequestXml = string.Format("<?xml version=\"1.0\"?>"
				+ "<TODO type='void_claim' "
				+ "uid='{0}' "
				+ "tcn='{1}' "
				+ "providerID='{2}'"
				+ "></TODO>", request_.UID, tcn_, providerId_);
	}

	public WebRobotRequest Request
	{
		get
		{
			return request_;
		}
	}
}
