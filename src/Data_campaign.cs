/*
 * Holds one quest campaign record: the world, stage and quest ids it targets, an ap multiplier, a
 * text message, a raw week_cds string and a start and end date. Setters are private, so values
 * change only through Init.
 */
using System;

public class Data_campaign : DataBase
{
	public ulong mst_quest_campaign_id
	{
		get;
		private set;
	}

	public ulong mst_world_id
	{
		get;
		private set;
	}

	public ulong mst_stage_id
	{
		get;
		private set;
	}

	public ulong mst_quest_id
	{
		get;
		private set;
	}

	public int ap_multiplier
	{
		get;
		private set;
	}

	public string week_cds
	{
		get;
		private set;
	}

	public string message
	{
		get;
		private set;
	}

	public DateTime start_date
	{
		get;
		private set;
	}

	public DateTime end_date
	{
		get;
		private set;
	}

	public Data_campaign(object obj) : base(obj)
	{
	}

	public Data_campaign()
	{
	}

	/// <summary>
	/// Unlike Data_banner, both dates are read without a Contains check.
	/// </summary>
	public override void Init(object obj)
	{
		base.Init(obj);
		this.mst_quest_campaign_id = base.getValue<ulong>("mst_quest_campaign_id");
		this.mst_world_id = base.getValue<ulong>("mst_world_id");
		this.mst_stage_id = base.getValue<ulong>("mst_stage_id");
		this.mst_quest_id = base.getValue<ulong>("mst_quest_id");
		// Kept as the raw string; nothing here splits it into codes.
		this.week_cds = base.getValue<string>("week_cds");
		this.message = base.getValue<string>("message");
		this.ap_multiplier = base.getValue<int>("ap_multiplier");
		this.start_date = base.getValue<DateTime>("start_date");
		this.end_date = base.getValue<DateTime>("end_date");
	}
}
