// Stand-in for the game server's quest APIs: quest/start builds the enemy teams from the step's rows, quest/result adds what was won (own code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Routes
	{
		// zako_enemy_team_class_id / boss_enemy_team_class_id of mst_quest_step name the mst_enemy row of
		// each team: two waves of two small enemies, then one boss. Stats come from the enemy row
		// (hp/atk/def/get_exp/get_zill/get_mana, server-side columns), scaled by the step number; its
		// drop_rarity_cd (server-side too, 0: none) is the rarity of the treasure box each one drops.
		static JsonArray Teams(GameServerHost host, JsonObject step, string column, int waves, int perWave, int teamIdBase)
		{
			var teams = new JsonArray();
			ulong enemyId = JsonRead.U64(step, column);
			JsonObject enemy = host.Master.Row("mst_enemy", enemyId);
			if (enemy == null) return teams;
			uint scale = Math.Max(1u, JsonRead.U32(step, "step_no"));
			string[] spots = { "(2,1)", "(2,-1)", "(3,0)", "(1,0)" };
			for (int w = 0; w < waves; w++)
			{
				var list = new JsonArray();
				for (int i = 0; i < perWave; i++)
				{
					list.Add(new JsonObject
					{
						["mst_enemy_id"] = enemyId,
						["hp"] = Math.Max(1u, JsonRead.U32(enemy, "hp")) * scale,
						["atk"] = JsonRead.U32(enemy, "atk") * scale,
						["def"] = JsonRead.U32(enemy, "def") * scale,
						["break_def"] = JsonRead.U32(enemy, "def"),
						["get_zill"] = JsonRead.U32(enemy, "get_zill"),
						["get_mana"] = JsonRead.U32(enemy, "get_mana"),
						["get_exp"] = JsonRead.U32(enemy, "get_exp"),
						["drop_rarity_cd"] = JsonRead.U32(enemy, "drop_rarity_cd"),
						["enemy_unique_id"] = host.State.NextEnemyUniqueId++,
						["position"] = perWave == 1 ? "(2,0)" : spots[i % spots.Length],
					});
				}
				teams.Add(new JsonObject
				{
					["mst_enemy_team_id"] = teamIdBase + w,
					["order_no"] = w + 1,
					["rare_enemy_flag"] = 0,
					["enemy_list"] = list,
				});
			}
			return teams;
		}

		static JsonNode QuestStart(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			ulong stepId = r.ULong("mst_quest_step_id");
			JsonObject step = host.Master.Row("mst_quest_step", stepId);
			if (step == null) throw new ApiException(400, "This quest is not available.");
			uint ap = JsonRead.U32(step, "use_ap");
			if (u.ApNow < ap) throw new ApiException(401, "Not enough AP.");
			u.ApNow -= ap;
			uint deckNo = (uint)r.Int("deck_no", (int)u.DeckNo);
			UserDeck deck = u.Deck(deckNo) ?? u.Deck(u.DeckNo);
			var cards = new JsonArray();
			if (deck != null)
			{
				foreach (ulong id in deck.CardIds)
				{
					UserCard c = u.Card(id);
					if (c != null) cards.Add(Shapes.Card(host, u, c));
				}
			}
			int followCd = 0;
			ulong helperId = r.ULong("helper_usr_user_id");
			ServerUser helper = helperId != 0 ? host.State.FindUser(helperId) : null;
			if (helper != null)
			{
				UserCard hc = Shapes.LeaderCard(helper);
				if (hc != null) cards.Add(Shapes.Card(host, helper, hc));
				bool a = u.Follows.Contains(helper.Id), b = helper.Follows.Contains(u.Id);
				followCd = a && b ? 3 : a ? 1 : b ? 2 : 0;
			}
			// A user still in the tutorial meets the step's tutorial enemies where it names them (server-side
			// columns): the tutorial battle's lesson needs an enemy that outlasts three attacks.
			string tutorial = u.TutorialProgress != 999 && step.ContainsKey("tutorial_zako_enemy_team_class_id") ? "tutorial_" : "";
			var result = new JsonObject
			{
				["quest_data"] = new JsonObject
				{
					["mst_quest_step_id"] = stepId,
					["zako_enemy_team"] = Teams(host, step, tutorial + "zako_enemy_team_class_id", 2, 2, 1),
					["boss_enemy_team"] = Teams(host, step, tutorial + "boss_enemy_team_class_id", 1, 1, 10),
					["rare_enemy_team"] = new JsonArray(),
				},
				["card_list"] = cards,
				["user_data"] = Shapes.User(u),
				["ability_list"] = Shapes.Abilities(host, u),
				["helper_follow_cd"] = followCd,
			};
			u.CurrentQuestStepId = stepId;
			u.CurrentHelperId = helper != null ? helper.Id : 0;
			u.LastQuestStart = result.DeepClone();
			return result;
		}

		static JsonNode QuestResult(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			ulong stepId = r.ULong("mst_quest_step_id", u.CurrentQuestStepId);
			JsonObject step = host.Master.Row("mst_quest_step", stepId);
			if (step == null) throw new ApiException(400, "This quest is not available.");
			JsonObject quest = host.Master.Row("mst_quest", JsonRead.U64(step, "mst_quest_id"));
			JsonObject stage = host.Master.Row("mst_stage", JsonRead.U64(quest, "mst_stage_id"));
			JsonObject world = host.Master.Row("mst_world", JsonRead.U64(stage, "mst_world_id"));
			var won = JsonNode.Parse(r.Str("quest_result", "{}")) as JsonObject ?? new JsonObject();
			uint exp = JsonRead.U32(won, "get_exp"), zill = JsonRead.U32(won, "get_zill"), mana = JsonRead.U32(won, "get_mana");
			uint fp = 10;

			// The battle items used are taken from the user's stock.
			var used = JsonNode.Parse(r.Str("use_item_list", "[]")) as JsonArray ?? new JsonArray();
			foreach (JsonObject it in used.OfType<JsonObject>())
			{
				ulong itemId = JsonRead.U64(it, "mst_item_id");
				uint have;
				u.Items.TryGetValue(itemId, out have);
				u.Items[itemId] = have - Math.Min(have, JsonRead.U32(it, "count"));
			}

			// Treasures picked up (enemy_unique_ids of the quest/start): each gives one card of the drop_mst_card_id
			// (a server-side column) of the enemy that dropped it; with them, each enemy defeated gives its drop_mst_material_id.
			var newCards = new JsonArray();
			var items = new JsonArray();
			var materials = new JsonArray();
			var treasures = won["get_treasure_data"] as JsonArray;
			var defeated = won["defeat_enemy_data"] as JsonArray;
			if (treasures != null && treasures.Count > 0 && defeated != null)
			{
				foreach (JsonObject d in defeated.OfType<JsonObject>())
				{
					ulong dropMaterial = JsonRead.U64(host.Master.Row("mst_enemy", JsonRead.U64(d, "mst_enemy_id")), "drop_mst_material_id");
					uint count = JsonRead.U32(d, "defeat_count");
					if (dropMaterial != 0 && count != 0)
					{
						host.State.AddMaterial(u, dropMaterial, count);
						var same = materials.OfType<JsonObject>().FirstOrDefault(m => JsonRead.U64(m, "mst_material_id") == dropMaterial);
						if (same != null) same["count"] = JsonRead.U32(same, "count") + count;
						else materials.Add(new JsonObject { ["mst_material_id"] = dropMaterial, ["count"] = count });
					}
				}
				var teams = u.LastQuestStart?["quest_data"] as JsonObject ?? new JsonObject();
				var enemies = teams.Select(kv => kv.Value).OfType<JsonArray>().SelectMany(t => t.OfType<JsonObject>()).SelectMany(t => t["enemy_list"].AsArray().OfType<JsonObject>()).ToList();
				foreach (JsonNode box in treasures)
				{
					JsonObject dropper = enemies.FirstOrDefault(e => JsonRead.U64(e, "enemy_unique_id") == box.GetValue<ulong>());
					ulong dropCard = JsonRead.U64(host.Master.Row("mst_enemy", JsonRead.U64(dropper, "mst_enemy_id")), "drop_mst_card_id");
					if (dropCard != 0 && host.Master.Row("mst_card", dropCard) != null)
					{
						newCards.Add(Shapes.Card(host, u, host.State.AddCard(u, dropCard)));
					}
				}
			}

			// First clear: the quest's reward (present_cd 4 item, 3 material, 1 card, 6 ore, 7 mana, 8 zill).
			JsonObject reward = null;
			bool first = !u.ClearedSteps.Contains(stepId);
			u.ClearedSteps.Add(stepId);
			if (first && JsonRead.U32(quest, "present_cd") != 0)
			{
				uint cd = JsonRead.U32(quest, "present_cd");
				ulong id = JsonRead.U64(quest, "present_id");
				uint count = Math.Max(1u, JsonRead.U32(quest, "present_count"));
				string name = GivePresent(host, u, cd, id, count);
				reward = new JsonObject { ["present_name"] = name, ["present_cd"] = cd, ["present_id"] = id, ["present_count"] = count };
			}

			u.Zill += zill;
			u.Mana += mana;
			u.Fp += fp;
			// each continue in the battle cost one ore (the client took it from its own count)
			u.Ore -= Math.Min(u.Ore, JsonRead.U32(won, "continue_count"));
			uint beforeLv = u.Lv, beforeAp = u.ApMax, beforeCost = u.MaxCost, beforeFriend = u.MaxFriend, beforeAbp = u.Abp;
			u.Exp += exp;
			foreach (var row in host.Master.Rows("mst_user_level").OrderBy(x => JsonRead.U32(x, "lv")))
			{
				uint lv = JsonRead.U32(row, "lv");
				if (lv > u.Lv && JsonRead.U32(row, "total_exp") <= u.Exp)
				{
					u.Lv = lv;
					u.ApMax += JsonRead.U32(row, "add_max_ap");
					u.BpMax += JsonRead.U32(row, "add_max_bp");
					u.MaxCost += JsonRead.U32(row, "add_max_cost");
					u.MaxFriend += JsonRead.U32(row, "add_max_friend");
					u.Abp += 1;
					u.ApNow = u.ApMax;
				}
			}
			var data = new JsonObject
			{
				["mst_quest_step_id"] = stepId,
				["world_type_cd"] = JsonRead.U32(world, "world_type_cd"),
				["mst_stage_id"] = JsonRead.U64(stage, "mst_stage_id"),
				["mst_quest_id"] = JsonRead.U64(quest, "mst_quest_id"),
				["get_exp"] = exp,
				["get_zill"] = zill,
				["get_mana"] = mana,
				["get_fp"] = fp,
				["card_list"] = newCards,
				["item_list"] = items,
				["material_list"] = materials,
			};
			if (u.Lv != beforeLv)
			{
				data["level_up_data"] = new JsonObject
				{
					["before_lv"] = beforeLv, ["after_lv"] = u.Lv,
					["before_max_ap"] = beforeAp, ["after_max_ap"] = u.ApMax,
					["before_max_cost"] = beforeCost, ["after_max_cost"] = u.MaxCost,
					["before_max_friend"] = beforeFriend, ["after_max_friend"] = u.MaxFriend,
					["before_abp"] = beforeAbp, ["after_abp"] = u.Abp,
				};
			}
			if (reward != null) data["quest_reward_data"] = reward;
			var result = new JsonObject
			{
				["quest_result_data"] = data,
				["user_data"] = Shapes.User(u),
				["profile_list"] = HelperOffer(host, u),
			};
			u.LastQuestResult = result.DeepClone();
			return result;
		}

		// The quest's helper, offered for following when the player does not follow them yet.
		static JsonArray HelperOffer(GameServerHost host, ServerUser u)
		{
			var list = new JsonArray();
			ServerUser helper = u.CurrentHelperId != 0 ? host.State.FindUser(u.CurrentHelperId) : null;
			if (helper != null && !u.Follows.Contains(helper.Id)) list.Add(Shapes.Supporter(host, u, helper));
			return list;
		}

		static string GivePresent(GameServerHost host, ServerUser u, uint cd, ulong id, uint count)
		{
			switch (cd)
			{
				case 1:
					for (uint i = 0; i < count; i++) host.State.AddCard(u, id);
					return JsonRead.Str(host.Master.Row("mst_card", id), "card_name");
				case 2:
					for (uint i = 0; i < count; i++) u.Jewels.Add(new UserJewel { Id = host.State.NextJewelId++, MstJewelId = id });
					return JsonRead.Str(host.Master.Row("mst_jewel", id), "jewel_name");
				case 3:
				case 5:
					host.State.AddMaterial(u, id, count);
					return JsonRead.Str(host.Master.Row("mst_material", id), "material_name");
				case 4:
					host.State.AddItem(u, id, count);
					return JsonRead.Str(host.Master.Row("mst_item", id), "item_name");
				case 6: u.Ore += count; return "Ore";
				case 7: u.Mana += count; return "Soul";
				case 8: u.Zill += count; return "Zill";
				case 9: u.Fp += count; return "Friend points";
				case 11: u.Exp += count; return "EXP";
			}
			return "";
		}

		static JsonNode QuestGiveUp(ApiRequest r)
		{
			ServerUser u = r.User;
			var played = JsonNode.Parse(r.Str("quest_result", "{}")) as JsonObject ?? new JsonObject();
			u.Ore -= Math.Min(u.Ore, JsonRead.U32(played, "continue_count"));
			u.LastQuestStart = null;
			return new JsonObject();
		}

		// Resuming the tutorial: at the after-battle stories (Story02/04/06/08) the last quest/result, else the last quest/start.
		static readonly int[] AfterBattle = { 31, 91, 141, 181 };

		static JsonNode TutorialResponse(ApiRequest r)
		{
			ServerUser u = r.User;
			JsonNode last = Array.IndexOf(AfterBattle, u.TutorialProgress) >= 0 ? u.LastQuestResult : u.LastQuestStart;
			if (last == null) throw new ApiException(402, "No tutorial quest to resume.");
			return last.DeepClone();
		}
	}
}
