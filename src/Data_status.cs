/// <summary>
/// Holds a user's cumulative play statistics as unsigned counters, each read in Init from the key
/// of the same name. They cover login counts, lifetime totals of fp, zill, mana, exp and abp,
/// single play and clear counts, best damage and chain, and limit break, host, guest, enhance,
/// evolution and book counts. They also cover friend, follow and follower counts with their maxima,
/// card capacity limits, and an invitation code. Every property has a private setter, so values
/// change only when Init runs again on a new source object.
/// </summary>
public class Data_status : DataBase
{
	public Data_status(object obj) : base(obj){}
	public Data_status():base(){}
	
	public uint login_count         { get; private set; }
	public uint total_login_count   { get; private set; }
	public uint total_fp            { get; private set; }
	public uint total_zill          { get; private set; }
	public uint total_mana          { get; private set; }
	public uint total_exp           { get; private set; }
	public uint total_abp           { get; private set; }
	public uint single_play_count   { get; private set; }
	public uint single_clear_count  { get; private set; }
	public uint max_damage          { get; private set; }
	public uint max_chain           { get; private set; }
	public uint limit_break_count   { get; private set; }
	public uint host_count          { get; private set; }
	public uint guest_count         { get; private set; }
	public uint enhance_count       { get; private set; }
	public uint evolution_count     { get; private set; }
	public uint book_count          { get; private set; }
	public uint friend_count        { get; private set; }
	public uint max_friend          { get; private set; }
	public uint follow_count        { get; private set; }
	public uint max_follow_count    { get; private set; }
	public uint follower_count      { get; private set; }
	public uint max_follower_count  { get; private set; }
	public uint max_card            { get; private set; }
	public uint max_max_card        { get; private set; }
	/// <summary>
	/// Held as an unsigned number rather than text, so a code must fit in uint range.
	/// </summary>
	public uint invitation_code     { get; private set; }

	
	public override void Init(object obj)
	{
		base.Init(obj);
		login_count        = getValue<uint>("login_count");
		total_login_count  = getValue<uint>("total_login_count");
		total_fp           = getValue<uint>("total_fp");
		total_zill         = getValue<uint>("total_zill");
		total_mana         = getValue<uint>("total_mana");
		total_exp          = getValue<uint>("total_exp");
		total_abp          = getValue<uint>("total_abp");
		single_play_count  = getValue<uint>("single_play_count");
		single_clear_count = getValue<uint>("single_clear_count");
		max_damage         = getValue<uint>("max_damage");
		max_chain          = getValue<uint>("max_chain");
		limit_break_count  = getValue<uint>("limit_break_count");
		host_count         = getValue<uint>("host_count");
		guest_count        = getValue<uint>("guest_count");
		enhance_count      = getValue<uint>("enhance_count");
		evolution_count    = getValue<uint>("evolution_count");
		book_count         = getValue<uint>("book_count");
		friend_count       = getValue<uint>("friend_count");
		max_friend         = getValue<uint>("max_friend");
		follow_count       = getValue<uint>("follow_count");
		max_follow_count   = getValue<uint>("max_follow_count");
		follower_count     = getValue<uint>("follower_count");
		max_follower_count = getValue<uint>("max_follower_count");
		max_card           = getValue<uint>("max_card");
		max_max_card       = getValue<uint>("max_max_card");
		invitation_code		= getValue<uint>("invitation_code");
	}
}
