using System;
using System.Xml;
using System.Data;

using Sql;

public class	WebRobotRequest
{
	/// <summary>
	/// Wrappers built for a provider append "_" and the provider id to this value, and the file
	/// names below are derived from it.
	/// </summary>
	protected string	uid_ = Guid.NewGuid().ToString();
	static private string billingPath_ = @"webrobot\base";
	private string		type_ = null;
	private string		result_ = null;
	private string		errorText_ = null;
	private string		requestXml_ = "";
	private string		answerXml_ = "";

	public WebRobotRequest()
	{
	}
	public bool ParseType()
	{
		bool	ret = false;

		try
		{
			XmlTextReader xmlReader = new XmlTextReader(RequestXml, XmlNodeType.Document, null);
			// Stops the reader from fetching external resources such as DTDs while parsing.
			xmlReader.XmlResolver = null;

			while (xmlReader.Read())
				if (xmlReader.Name == "TODO")
				{
					Type = xmlReader.GetAttribute("type");
					ret = true;
					break;
				}
		}
		catch (Exception)
		{
			ret = false;
		}

		return ret;
	}

	public string	UID
	{
		get
		{
			return	uid_;
		}
		set
		{
			uid_ = value;
		}
	}
	public string	Type
	{
		get
		{
			return	type_;
		}
		set
		{
			type_ = value;
		}
	}
	public string	Result
	{
		get
		{
			return	result_;
		}
		set
		{
			result_ = value;
		}
	}
	public string	ErrorText
	{
		get
		{
			return	errorText_;
		}
		set
		{
			errorText_ = value;
		}
	}
	/// <summary>
	/// For example, uid "abc_17" gives "abc_17.req".
	/// </summary>
	public string	RequestFileName
	{
		get
		{
			return	string.Format("{0}.req", uid_);
		}
	}
	public string	AnswerFileName
	{
		get
		{
			return	string.Format("{0}.ans", uid_);
		}
	}
	public static string BillingPath
	{
		get { return billingPath_; }
		set { billingPath_ = value; }
	}
	public string RequestXml
	{
		get { return requestXml_; }
		set { requestXml_ = value; }
	}
	public string AnswerXml
	{
		get { return answerXml_; }
		set { answerXml_ = value; }
	}
	/// <summary>
	/// order is written to the sort column. The connection is opened from BillingDBUtils and is
	/// always closed. The insert is committed only on success and rolled back otherwise, and the
	/// error text is not passed back, so callers see only false.
	/// </summary>
	public bool CreateTask(string provider, string task, int order)
	{
		string cmd = "insert into tasks(provider,task,sort,status) values({0},{1},{2},{3});";
		cmd = string.Format(cmd, SqlMacros.SqlValue(provider), SqlMacros.SqlValue(task), order, 0);

		string errs = "";
		IDbConnection conn = BillingDBUtils.OpenBillingConnection;
		bool ret = false;
		try
		{
			IDbTransaction tran = conn.BeginTransaction();

			ret = Record.ExecuteOnRow(SqlMacros.QueryCommand(cmd, conn, tran), ref errs);

			if (ret)
				tran.Commit();
			else
				tran.Rollback();
		}
		finally
		{
			conn.Close();
		}

		return ret;
	}
}
