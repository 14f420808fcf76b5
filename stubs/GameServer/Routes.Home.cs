// Stand-in for the game server's home, gacha and quest APIs (own code, written from the client's callers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Routes
	{
		static JsonNode Mypage(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			var profiles = new JsonArray();
			foreach (ulong id in u.Follows)
			{
				ServerUser other = host.State.FindUser(id);
				if (other != null) profiles.Add(Shapes.Supporter(host, u, other));
			}
			foreach (ServerUser other in host.State.Users.Values.Where(x => x.Follows.Contains(u.Id) && !u.Follows.Contains(x.Id)))
			{
				profiles.Add(Shapes.Supporter(host, u, other));
			}
			return new JsonObject
			{
				["user_data"] = Shapes.User(u),
				["card_list"] = Shapes.Cards(host, u),
				["deck_list"] = Shapes.Decks(u),
				["world_list"] = Shapes.Worlds(host, u),
				["banner_list"] = Banners(r),
				["present_unread_count"] = u.Presents.Count(p => !p.Read),
				["present_count"] = u.Presents.Count,
				["kingdom_blink_flag"] = 0,
				["info_list"] = new JsonArray(new JsonObject { ["message"] = "Welcome, " + u.Name + "!" }),
				["item_list"] = Shapes.Items(u),
				["ability_list"] = Shapes.Abilities(host, u),
				["material_list"] = Shapes.Materials(u),
				["campaign_list"] = new JsonArray(),
				["jewel_list"] = Shapes.Jewels(u),
				["profile_list"] = profiles,
				["event_list"] = new JsonArray(u.EventStoriesRead.Select(id => (JsonNode)new JsonObject { ["mst_event_id"] = id, ["join_flag"] = 1, ["story_read_flag"] = 1 }).ToArray()),
			};
		}

		// The home banners: an event's story page, the gacha and the ore shop (images from the art placeholders).
		static JsonArray Banners(ApiRequest r)
		{
			var banners = new JsonArray();
			foreach (string link in new[] { r.BaseUrl + "/event/1_story/home", "/gacha/2", "/payment" })
			{
				banners.Add(new JsonObject
				{
					["link_url"] = link, ["image_url"] = r.BaseUrl + "/download/common/banner/gacha_1.png", ["tapjoy_name"] = "banner",
					["start_date"] = Shapes.Date(DateTime.Now.AddDays(-1)), ["end_date"] = Shapes.Date(DateTime.Now.AddDays(7)),
				});
			}
			return banners;
		}

		// Two campaigns: the daily bonus (cd 1) and a week-long event bonus, each a 7-day schedule whose
		// last day is special; today's rows follow the user's count of consecutive logins.
		static JsonNode LoginBonus(ApiRequest r)
		{
			ServerUser u = r.User;
			DateTime today = DateTime.Now.Date;
			var masters = new JsonArray();
			var all = new JsonArray();
			var todays = new JsonArray();
			string[] titles = { "Daily Bonus", "Event Bonus" };
			uint count = Math.Max(u.LoginCount, 1u);
			bool give = u.BonusDay != today;   // today's rows are given once
			u.BonusDay = today;
			for (int id = 1; id <= 2; id++)
			{
				masters.Add(new JsonObject
				{
					["mst_login_bonus_id"] = id, ["login_bonus_cd"] = id, ["login_bonus_title"] = titles[id - 1], ["sort_no"] = id,
					["start_date"] = Shapes.Date(today.AddDays(-1)), ["end_date"] = Shapes.Date(today.AddDays(7)),
				});
				for (uint day = 1; day <= 7; day++)
				{
					var row = new JsonObject
					{
						["mst_login_bonus_id"] = id, ["login_bonus_count"] = day, ["present_cd"] = 9, ["present_id"] = 0, ["present_count"] = day * 100,
						["special_flag"] = day == 7 ? 1 : 0, ["login_item_name"] = (day * 100) + " FP", ["message"] = titles[id - 1] + ": day " + day,
					};
					all.Add(row);
					if (day != (count - 1) % 7 + 1) continue;
					todays.Add(row.DeepClone());
					if (give) GivePresent(r.Host, u, JsonRead.U32(row, "present_cd"), JsonRead.U64(row, "present_id"), JsonRead.U32(row, "present_count"));
				}
			}
			return new JsonObject { ["login_bonus_list"] = todays, ["all_login_bonus_list"] = all, ["mst_login_bonus"] = masters };
		}

		// The offers: 1 friend-point summon (200 fp a draw, as many as the user's points pay, up to ten), 2 premium summon (5 ore, 50 for ten).
		static int FriendDraws(ServerUser u) { return (int)Math.Min(10u, u.Fp / 200); }

		static JsonArray Gachas(ApiRequest r)
		{
			string img = r.BaseUrl + "/download/common/banner/gacha_";
			return new JsonArray(
				new JsonObject
				{
					["mst_gacha_id"] = 1, ["currency_count"] = 200, ["currency_count_n"] = 2000, ["gacha_name"] = "Friend Summon",
					["gacha_desc"] = "Summon with friend points.", ["gacha_count_n"] = FriendDraws(r.User), ["main_img"] = img + "1.png",
					["left_btn_txt_big"] = "1 summon", ["right_btn_txt_big"] = "10 summons", ["left_btn_txt_small"] = "200 FP", ["right_btn_txt_small"] = "2000 FP",
					["sort_no"] = 2,
				},
				new JsonObject
				{
					["mst_gacha_id"] = 2, ["currency_count"] = 5, ["currency_count_n"] = 50, ["gacha_name"] = "Premium Summon",
					["gacha_desc"] = "Summon with ore.", ["gacha_count_n"] = 10, ["main_img"] = img + "2.png",
					["left_btn_txt_big"] = "1 summon", ["right_btn_txt_big"] = "10 summons", ["left_btn_txt_small"] = "5 ore", ["right_btn_txt_small"] = "50 ore",
					["sort_no"] = 1,
				});
		}

		static JsonNode GachaList(ApiRequest r)
		{
			ServerUser u = r.User;
			return new JsonObject { ["gacha_list"] = Gachas(r) };
		}

		// Draws cards from mst_card (rows marked "gacha", else any); the tutorial's draw is free.
		static JsonNode GachaExec(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			bool tutorial = r.Api.StartsWith("tutorial/");
			ulong gachaId = r.ULong("mst_gacha_id", 2);
			bool ten = r.Int("continuity_flag") != 0;
			int count = !ten ? 1 : gachaId == 1 ? FriendDraws(u) : 10;
			uint freeOre = 0, paidOre = 0;
			if (!tutorial)
			{
				uint cost = gachaId == 1 ? 200u * (uint)count : (ten ? 50u : 5u);
				if (gachaId == 1)
				{
					if (count == 0 || u.Fp < cost) throw new ApiException(300, "Not enough friend points.");
					u.Fp -= cost;
				}
				else
				{
					if (u.Ore < cost) throw new ApiException(301, "Not enough ore.");
					u.Ore -= cost;
					freeOre = cost;
				}
			}
			var pool = host.Master.Rows("mst_card").Where(c => JsonRead.U32(c, "gacha") != 0).ToList();
			if (pool.Count == 0) pool = host.Master.Rows("mst_card");
			var got = new JsonArray();
			for (int i = 0; i < count && pool.Count > 0; i++)
			{
				var row = tutorial ? pool[pool.Count - 1] : pool[host.State.Random(0, pool.Count)];
				UserCard c = host.State.AddCard(u, JsonRead.U64(row, "mst_card_id"));
				JsonObject o = Shapes.Card(host, u, c);
				o["present_cd"] = 1;
				o["present_id"] = c.MstCardId;
				o["present_count"] = 1;
				got.Add(o);
			}
			return new JsonObject
			{
				["get_list"] = got,
				["card_list"] = Shapes.Cards(host, u),
				["user_data"] = Shapes.User(u),
				["gacha_list"] = Gachas(r),
				["used_ore"] = new JsonObject { ["free"] = freeOre, ["purchased"] = paidOre },
			};
		}

		// Helpers: the players this user follows or is followed by, then the server's own helpers.
		static JsonNode HelperList(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			var list = new JsonArray();
			foreach (ServerUser other in host.State.Users.Values.Where(x => x.Id != u.Id && (u.Follows.Contains(x.Id) || x.Follows.Contains(u.Id))))
			{
				list.Add(Shapes.Supporter(host, u, other, 10));
			}
			for (int i = 0; i < 3; i++) list.Add(Shapes.Supporter(host, u, host.State.Npc(i), 5));
			return new JsonObject { ["profile_list"] = list };
		}
	}
}
