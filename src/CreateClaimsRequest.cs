using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Sql;

public class CreateClaimsRequest
{
	public DTime StartDate { get { return dFrom_; } }
	public DTime ThroughDate { get { return dTo_; } }
	public string MemberID { get { return memberID_; } }

	private WebRobotRequest request_ = new WebRobotRequest();
	private string memberID_ = "";
	private string account_ = "";
	private DTime dBirth_ = null;
	private string sex_ = "U";
	private string lastName_ = "";
	private string firstName_ = "";
	private bool signatureFile_ = true;

	private string providerId_ = "";
	private string renProviderId_ = "";
	private string refProviderId_ = "";
	private string refNumber_ = "";
	private List<string> diaglist_ = new List<string>();
	private string proccode_ = "";
	private string mod1_ = "";
	private DTime dFrom_ = null;
	private DTime dTo_ = null;
	private string amount_ = "";
	private string leveltext_ = "";
	private uint units_ = 0;

	public	CreateClaimsRequest(WebRobotRequest	r)
	{
		request_ = r;
	}
	public string LastName
	{
		get { return lastName_; }
	}
	public string FirstName
	{
		get { return firstName_; }
	}
	public string Amount { get { return amount_; } }
	/// <summary>
	/// A parsed request with no leveltext attribute leaves the field null, so this returns "" in
	/// that case.
	/// </summary>
	public string LevelText { get { return leveltext_ == null ? "" : leveltext_; } }
	public bool ParseRequest()
	{
		bool	ret = false;

		try
		{
			XmlTextReader xmlReader = new XmlTextReader(Request.RequestXml, XmlNodeType.Document, null);
			xmlReader.XmlResolver = null;

			while (xmlReader.Read())
				if (xmlReader.Name == "TODO")
				{
					Request.UID = xmlReader.GetAttribute("uid");
					Request.Type = xmlReader.GetAttribute("type");
					leveltext_ = xmlReader.GetAttribute("leveltext");
					memberID_ = xmlReader.GetAttribute("memberID");
					account_ = xmlReader.GetAttribute("account");

					string date = xmlReader.GetAttribute("fromDate");
					dFrom_ = DTime.fromMMddyyyy(date, "/");

					date = xmlReader.GetAttribute("throughDate");
					dTo_ = DTime.fromMMddyyyy(date, "/");

					date = xmlReader.GetAttribute("birth");
					dBirth_ = DTime.fromMMddyyyy(date, "/");

					sex_ = xmlReader.GetAttribute("sex");
					lastName_ = xmlReader.GetAttribute("lastname");
					firstName_ = xmlReader.GetAttribute("firstname");

					providerId_ = xmlReader.GetAttribute("providerID");
					renProviderId_ = xmlReader.GetAttribute("renProviderID");
					refProviderId_ = xmlReader.GetAttribute("refProviderID");
					refNumber_ = xmlReader.GetAttribute("refNumber");
					// Only diagnosis1 to diagnosis8 are read, and absent ones are skipped without
					// leaving gaps. For example, diagnosis1 and diagnosis3 produce a two-item
					// list. Items are appended to whatever the list already holds.
					for (int diag = 1; diag <= 8; diag++)
					{
						string d = xmlReader.GetAttribute("diagnosis" + diag.ToString());
						if (d != null)
						{
							diaglist_.Add(d);
						}
					}
					proccode_ = xmlReader.GetAttribute("proccode");
					mod1_ = xmlReader.GetAttribute("mod1");
					amount_ = xmlReader.GetAttribute("amount");
					uint.TryParse(xmlReader.GetAttribute("units"), out units_);

					if (request_.Type == "create_claim")
					{
						ret = true;
					}
					break;
				}
			xmlReader.Close();
		}
		catch (Exception)
		{
			ret = false;
		}
		return ret;
	}

	public CreateClaimsRequest(string memberID, string lastName,
			string firstName, float amount, string refNumber,
		string providerId, string renProviderId, string refProviderId,
		DTime birth,
		DTime from,
		DTime to, string mod1, string proccode,
		uint sex, List<string> diaglist, 
		string levelText, uint units
		)
	{
		units_ = units;
		leveltext_ = levelText;
		// The account is the member id, a hyphen and the birth date as MM/dd/yyyy.
		account_ = string.Format("{0}-{1}", memberID, DTime.ToMMddyyyy(birth, "/"));
		dFrom_ = from;
		dTo_ = to;
		dBirth_ = birth;
		memberID_ = memberID;
		lastName_ = lastName;
		firstName_ = firstName;
		providerId_ = providerId;
		renProviderId_ = renProviderId;
		refProviderId_ = refProviderId;
		refNumber_ = refNumber;
		// Zero becomes "00.00". Otherwise a decimal comma is turned into a dot, a dot is added if
		// none is present, and zeros are appended until the text is five characters long. For
		// example, 12.5 gives "12.50", 7 gives "7.000", 120 gives "120.0", and 1234.5 stays
		// "1234.5".
		amount_ = amount == 0 ? "00.00" : string.Format("{0}", amount).Replace(",", ".");
		proccode_ = proccode;
		mod1_ = mod1;
		if (!amount_.Contains("."))
			amount_ += ".";
		while (amount_.Length < 5)
			amount_ += "0";
		// 1 maps to "M" and 2 to "F". Any other code keeps the default "U".
		if (sex == 1)
			sex_ = "M";
		else if (sex == 2)
			sex_ = "F";

		// The caller's list is stored itself, not a copy of it.
		diaglist_ = diaglist;

		request_.UID += "_" + providerId_;
	}

	/// <summary>
	/// Diagnoses that contain a space are left out, but numbering follows the original position. So
	/// if the second of three entries is skipped, the XML holds diagnosis1 and diagnosis3, which
	/// ParseRequest still reads.
	/// </summary>
	public void Save()
	{
		List<string> s = new List<string>();
		for (int i = 0; i < diaglist_.Count; i++)
		{
			if (diaglist_[i].Contains(" "))
				continue;
			s.Add(string.Format("diagnosis{0}='{1}'", i + 1, SecurityElement.Escape(diaglist_[i])));
		}

		request_.RequestXml = string.Format("<?xml version=\"1.0\"?>"
				+ "<TODO type='create_claim' "
				+ "uid='{0}' "
				+ "memberID='{1}' "
				+ "account='{2}' "
				+ "fromDate='{3}' "
				+ "throughDate='{4}' "
				+ "providerID='{5}' "
				+ "refProviderID='{6}' "
				+ "refNumber='{7}' "
				+ "renProviderID='{8}' "
				+ "birth='{9}' "
				+ "lastname='{10}' "
				+ "firstname='{11}' "
				+ "amount='{12}' "
				+ "proccode='{13}' "
				+ "mod1='{14}' "
				+ "sex='{15}' "
				+ "{16} "
				+ "leveltext='{17}' "
				+ "units='{18}'"
				+ "></TODO>",			SecurityElement.Escape(request_.UID), SecurityElement.Escape(memberID_), SecurityElement.Escape(account_),
				DTime.ToMMddyyyy(dFrom_, "/"), DTime.ToMMddyyyy(dTo_, "/"),
				SecurityElement.Escape(providerId_), SecurityElement.Escape(refProviderId_), SecurityElement.Escape(refNumber_),
				SecurityElement.Escape(renProviderId_), DTime.ToMMddyyyy(dBirth_, "/"), SecurityElement.Escape(lastName_),
				SecurityElement.Escape(firstName_), amount_, SecurityElement.Escape(proccode_), SecurityElement.Escape(mod1_),
				sex_, string.Join(" ", s.ToArray()), SecurityElement.Escape(leveltext_), units_);
	}

	public WebRobotRequest Request
	{
		get
		{
			return	request_;
		}
	}
}
