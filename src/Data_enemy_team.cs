/*
 * Parses an enemy team and its roster. Data_enemy_team.Init reads the team's id, order number and
 * rare flag, then hands the enemy_list entry to CreateList, which builds one mst_apear_enemy per
 * element. Each of those reads its stats and rewards and converts a position string into a
 * Vector3. teamType is never read from data and must be assigned by the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class Data_enemy_team : DataBase
{
	public ulong          mst_enemy_team_id { get; private set; }
	public uint           order_no          { get; private set; }
	public bool            rare_enemy_flag    { get; private set; }
	public List<mst_apear_enemy> enemy_list        { get; private set; }	// 敵データ
	public EnemyTeamType  teamType          { get; set; }					// データではなくゲームで作成するためsetを許可する

	
	public Data_enemy_team(object obj) : base(obj){}

	public Data_enemy_team() : base()
	{
		// The parameterless path gets an empty list so enemy_list can be read before Init; Init
		// replaces it with the parsed list.
		enemy_list = new List<mst_apear_enemy>();
	}


	public override void Init(object obj)
	{
		base.Init(obj);

		mst_enemy_team_id = getValue<ulong>("mst_enemy_team_id");
		order_no          = getValue<uint> ("order_no"         );
		rare_enemy_flag   = getBool       ("rare_enemy_flag"   );

		enemy_list = CreateList<mst_apear_enemy>("enemy_list");
	}
}


/// <summary>
/// One enemy placement within a team, with its stats, rewards, drop rarity and spawn point.
/// </summary>
public class mst_apear_enemy : DataBase
{
	public ulong   mst_enemy_id      { get; private set; }
	public uint    hp				 { get; private set; }
	public uint    atk				 { get; private set; }
	public uint    def				 { get; private set; }
	public uint    break_def		 { get; private set; }
	public uint    get_zill			 { get; private set; }
	public uint    get_mana			 { get; private set; }
	public uint    get_exp			 { get; private set; }
	public byte    drop_rarity_cd		 { get; private set; }
	public ulong   enemy_unique_id   { get; private set; }
	public Vector3 position          { get; private set; }

	
	public mst_apear_enemy(object obj) : base(obj){}
	public mst_apear_enemy() : base(){}

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_enemy_id    = getValue<ulong>("mst_enemy_id"   );
		hp              = getValue<uint> ("hp"			  );
		atk             = getValue<uint> ("atk"			  );
		def             = getValue<uint> ("def"			  );
		break_def       = getValue<uint> ("break_def"	  );
		get_zill        = getValue<uint> ("get_zill"	  );
		get_mana        = getValue<uint> ("get_mana"	  );
		get_exp         = getValue<uint> ("get_exp"		  );
		drop_rarity_cd  = getValue<byte> ("drop_rarity_cd");
		enemy_unique_id = getValue<ulong>("enemy_unique_id");

		// The position arrives as text and is turned into a Vector3 by
		// GuardiansUtil.ConvertStringToVector3_XZ, so that helper decides the accepted format.
		string position_str = getValue<string>("position");
		position  = GuardiansUtil.ConvertStringToVector3_XZ(position_str);
	}
}
