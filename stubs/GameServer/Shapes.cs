// Stand-in for the game server's response shapes: user, card, deck, world, supporter... as the client's Data_* classes read them (own code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Shapes
	{
		public static string Date(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }
		static int Flag(bool b) { return b ? 1 : 0; }

		public static JsonObject User(ServerUser u)
		{
			DateTime now = DateTime.Now;
			return new JsonObject
			{
				["usr_user_id"] = u.Id,
				["user_name"] = u.Name,
				["user_comment"] = u.Comment,
				["lv"] = u.Lv,
				["exp"] = u.Exp,
				["deck_no"] = u.DeckNo,
				["max_cost"] = u.MaxCost,
				["max_card"] = u.MaxCard,
				["max_friend"] = u.MaxFriend,
				["ore"] = u.Ore,
				["zill"] = u.Zill,
				["mana"] = u.Mana,
				["fp"] = u.Fp,
				["abp"] = u.Abp,
				["ap_now"] = u.ApNow,
				["ap_max"] = u.ApMax,
				["ap_heal_time"] = Date(u.ApHealTime),   // the next point's time
				["ap_max_time"] = Date(now),
				["ap_base_time"] = ServerUser.ApBaseTime,
				["bp_now"] = u.BpNow,
				["bp_max"] = u.BpMax,
				["bp_heal_time"] = Date(u.BpHealTime),   // the next point's time
				["bp_max_time"] = Date(now),
				["bp_base_time"] = ServerUser.BpBaseTime,
				["mp_now"] = u.MpNow,
				["mp_max"] = u.MpMax,
				["mp_heal_time"] = Date(u.MpNow < u.MpMax ? now.AddSeconds(600) : now),   // the next point's time; none is due at full
				["mp_max_time"] = Date(now),
				["mp_base_time"] = 600,
			};
		}

		// A card with its stats worked out from mst_card (plain growth: +5% of the base per level).
		public static JsonObject Card(GameServerHost host, ServerUser owner, UserCard c)
		{
			JsonObject mst = host.Master.Row("mst_card", c.MstCardId);
			JsonObject skill = host.Master.Row("mst_skill", JsonRead.U64(mst, "mst_skill_id"));
			double grow = 1.0 + 0.05 * (c.Lv - 1);
			var o = new JsonObject
			{
				["usr_user_card_id"] = c.Id,
				["mst_card_id"] = c.MstCardId,
				["lv"] = c.Lv,
				["limit_lv"] = JsonRead.U32(mst, "max_lv") + c.LimitBreakCount * 5,
				["limit_break_count"] = c.LimitBreakCount,
				["exp"] = c.Exp,
				["hp"] = (uint)(JsonRead.U32(mst, "init_hp") * grow),
				["atk"] = (uint)(JsonRead.U32(mst, "init_atk") * grow),
				["def"] = (uint)(JsonRead.U32(mst, "init_def") * grow),
				["energy"] = JsonRead.U32(mst, "init_energy"),
				["skill_lv"] = c.SkillLv,
				["skill_param"] = (double)JsonRead.U32(skill, "init_param"),
				["skill_rush"] = JsonRead.U32(skill, "init_rush"),
				["usr_user_jewel_id"] = c.JewelId,
				["favorite_flag"] = Flag(c.Favorite),
				["new_flag"] = Flag(c.IsNew),
				["get_date"] = Date(c.GetDate),
			};
			if (c.JewelId != 0 && owner != null)
			{
				var j = owner.Jewels.FirstOrDefault(x => x.Id == c.JewelId);
				if (j != null) o["mst_jewel_id"] = j.MstJewelId;
			}
			return o;
		}

		public static JsonArray Cards(GameServerHost host, ServerUser u)
		{
			return new JsonArray(u.Cards.Select(c => (JsonNode)Card(host, u, c)).ToArray());
		}

		public static JsonObject Deck(UserDeck d)
		{
			var o = new JsonObject { ["usr_user_deck_id"] = d.Id, ["deck_no"] = d.DeckNo, ["deck_name"] = d.Name };
			for (int i = 0; i < 3; i++)
			{
				if (d.CardIds[i] != 0) o["usr_user_card_id" + (i + 1)] = d.CardIds[i];
			}
			return o;
		}

		public static JsonArray Decks(ServerUser u)
		{
			return new JsonArray(u.Decks.OrderBy(d => d.DeckNo).Select(d => (JsonNode)Deck(d)).ToArray());
		}

		public static JsonArray Items(ServerUser u)
		{
			return new JsonArray(u.Items.Where(kv => kv.Value > 0).Select(kv => (JsonNode)new JsonObject { ["mst_item_id"] = kv.Key, ["count"] = kv.Value }).ToArray());
		}

		public static JsonArray Materials(ServerUser u)
		{
			return new JsonArray(u.Materials.Where(kv => kv.Value > 0).Select(kv => (JsonNode)new JsonObject { ["mst_material_id"] = kv.Key, ["count"] = kv.Value }).ToArray());
		}

		public static JsonArray Jewels(ServerUser u)
		{
			return new JsonArray(u.Jewels.Select(j => (JsonNode)new JsonObject { ["usr_user_jewel_id"] = j.Id, ["mst_jewel_id"] = j.MstJewelId }).ToArray());
		}

		// One entry per action_cd with its level from mst_ability (the highest lv whose total_abp is reached).
		public static JsonArray Abilities(GameServerHost host, ServerUser u)
		{
			var list = new JsonArray();
			foreach (var kv in u.Abilities.OrderBy(kv => kv.Key))
			{
				uint lv = 0;
				foreach (var row in host.Master.Rows("mst_ability").Where(r => JsonRead.U32(r, "action_cd") == kv.Key))
				{
					if (JsonRead.U32(row, "total_abp") <= kv.Value && JsonRead.U32(row, "lv") > lv) lv = JsonRead.U32(row, "lv");
				}
				list.Add(new JsonObject { ["action_cd"] = kv.Key, ["lv"] = lv, ["total_abp"] = kv.Value });
			}
			return list;
		}

		// Every world, stage, quest and step of the masters, flagged cleared from the user's cleared steps.
		public static JsonArray Worlds(GameServerHost host, ServerUser u)
		{
			var m = host.Master;
			var worlds = new JsonArray();
			foreach (var w in m.Rows("mst_world").OrderBy(r => JsonRead.U32(r, "sort_no")))
			{
				ulong wid = JsonRead.U64(w, "mst_world_id");
				var stages = new JsonArray();
				bool worldClear = true;
				foreach (var s in m.Rows("mst_stage").Where(r => JsonRead.U64(r, "mst_world_id") == wid).OrderBy(r => JsonRead.U32(r, "sort_no")))
				{
					ulong sid = JsonRead.U64(s, "mst_stage_id");
					var quests = new JsonArray();
					bool stageClear = true;
					foreach (var q in m.Rows("mst_quest").Where(r => JsonRead.U64(r, "mst_stage_id") == sid).OrderBy(r => JsonRead.U32(r, "sort_no")))
					{
						ulong qid = JsonRead.U64(q, "mst_quest_id");
						var steps = new JsonArray();
						bool questClear = true;
						foreach (var st in m.Rows("mst_quest_step").Where(r => JsonRead.U64(r, "mst_quest_id") == qid).OrderBy(r => JsonRead.U32(r, "step_no")))
						{
							ulong stid = JsonRead.U64(st, "mst_quest_step_id");
							bool clear = u.ClearedSteps.Contains(stid);
							questClear &= clear;
							steps.Add(new JsonObject { ["mst_quest_step_id"] = stid, ["new_flag"] = Flag(!clear), ["clear_flag"] = Flag(clear) });
						}
						if (steps.Count == 0) continue;
						stageClear &= questClear;
						quests.Add(new JsonObject
						{
							["mst_quest_id"] = qid,
							["new_flag"] = Flag(!questClear),
							["clear_flag"] = Flag(questClear),
							["max_slot"] = 4,
							["min_lv"] = 1,
							["quest_step_list"] = steps,
						});
					}
					if (quests.Count == 0) continue;
					worldClear &= stageClear;
					stages.Add(new JsonObject { ["mst_stage_id"] = sid, ["new_flag"] = Flag(!stageClear), ["clear_flag"] = Flag(stageClear), ["quest_list"] = quests });
				}
				worlds.Add(new JsonObject
				{
					["mst_world_id"] = wid,
					["world_type_cd"] = JsonRead.U32(w, "world_type_cd"),
					["new_flag"] = Flag(stages.Count > 0 && !worldClear),
					["clear_flag"] = Flag(stages.Count > 0 && worldClear),
					["stage_list"] = stages,
				});
			}
			return worlds;
		}

		// Another player as a helper / friend entry; follow_cd 0 none, 1 follows, 2 follower, 3 mutual.
		public static JsonObject Supporter(GameServerHost host, ServerUser viewer, ServerUser other, uint friendPoint = 0)
		{
			bool follows = viewer != null && viewer.Follows.Contains(other.Id);
			bool followed = viewer != null && other.Follows.Contains(viewer.Id);
			int cd = follows && followed ? 3 : follows ? 1 : followed ? 2 : 0;
			UserCard leader = LeaderCard(other);
			var o = new JsonObject
			{
				["usr_user_id"] = other.Id,
				["user_name"] = other.Name,
				["user_lv"] = other.Lv,
				["user_comment"] = other.Comment,
				["follow_cd"] = cd,
				["last_login_date"] = Date(other.LastLogin == DateTime.MinValue ? DateTime.Now : other.LastLogin),
				["card_data"] = leader != null ? Card(host, other, leader) : new JsonObject(),
			};
			if (friendPoint > 0) o["friend_point"] = friendPoint;
			return o;
		}

		public static UserCard LeaderCard(ServerUser u)
		{
			var deck = u.Deck(u.DeckNo);
			if (deck != null && deck.CardIds[0] != 0)
			{
				var c = u.Card(deck.CardIds[0]);
				if (c != null) return c;
			}
			return u.Cards.FirstOrDefault();
		}
	}
}
