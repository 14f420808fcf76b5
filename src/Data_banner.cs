/*
 * Holds one banner's link, image and name strings and its display window.
 */
using System;
using System.Linq;

public class Data_banner : DataBase
{
	public string tapjoy_name
	{
		get;
		set;
	}

	public string link_url
	{
		get;
		set;
	}

	public string image_url
	{
		get;
		set;
	}

	public DateTime start_date
	{
		get;
		set;
	}

	public DateTime end_date
	{
		get;
		set;
	}

	public Data_banner()
	{
	}

	public Data_banner(object obj) : base(obj)
	{
	}

	public override void Init(object obj)
	{
		base.Init(obj);
		this.link_url = base.getValue<string>("link_url");
		this.image_url = base.getValue<string>("image_url");
		this.tapjoy_name = base.getValue<string>("tapjoy_name");
		// Each date is set only when its key is present, so a fresh instance keeps
		// default(DateTime) for an absent date.
		if (base.Contains("start_date"))
		{
			this.start_date = base.getValue<DateTime>("start_date");
		}
		if (base.Contains("end_date"))
		{
			this.end_date = base.getValue<DateTime>("end_date");
		}
	}
}
