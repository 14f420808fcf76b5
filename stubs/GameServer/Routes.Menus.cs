// Stand-in for the game server's menu APIs: guardians, decks, presents, friends, kingdom, shop (own code, written from the client's callers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Routes
	{
		public static void RegisterMenus(GameServerHost host)
		{
			var h = host.Handlers;
			h["deck/update"] = DeckUpdate;
			h["user/edit"] = UserEdit;
			h["user/status"] = UserStatus;
			h["user/recover"] = UserRecover;
			h["user/addMaxCard"] = AddMaxCard;
			h["card/updateFavorite"] = UpdateFavorite;
			h["card/sell"] = CardSell;
			h["card/equipJewel"] = EquipJewel;
			h["card/limitBreakItem"] = LimitBreakItem;
			h["composite/levelUp"] = LevelUp;
			h["composite/evolution"] = Evolution;
			h["book/cardList"] = BookCardList;
			h["ability/set"] = AbilitySet;
			h["jewel/sell"] = JewelSell;
			h["present/presentList"] = PresentList;
			h["present/receive"] = PresentReceive;
			h["present/allReceive"] = PresentAllReceive;
			h["present/delete"] = PresentDelete;
			h["present/protect"] = PresentProtect;
			h["follow/search"] = FollowSearch;
			h["follow/follow"] = r => Follow(r, true);
			h["follow/unFollow"] = r => Follow(r, false);
			h["kingdom/index"] = KingdomIndex;
			h["kingdom/buildComplete"] = BuildComplete;
			h["kingdom/levelupFactory"] = LevelupFactory;
			h["kingdom/makeItem"] = MakeItem;
			h["kingdom/receiveFactory"] = ReceiveFactory;
			h["kingdom/twitterCure"] = TwitterCure;
			h["purchase/shopList"] = r => new JsonObject { ["purchase_shop_list"] = ShopList() };
			h["purchase/status"] = r => { ServerUser u = r.User; return new JsonObject { ["free"] = u.Ore, ["purchased"] = 0 }; };
			h["purchase/buy"] = PurchaseBuy;
			h["campaign/receive"] = CampaignReceive;   // Routes.Menu.cs
			h["invite/regist"] = InviteRegist;
			h["quest/info"] = QuestInfo;
			h["event/story"] = EventStory;
			h["urawaza/urawazaList"] = UrawazaList;   // Routes.Menu.cs
		}

		static JsonObject With(GameServerHost host, ServerUser u, params string[] keys)
		{
			var o = new JsonObject();
			foreach (string k in keys)
			{
				switch (k)
				{
					case "user_data": o[k] = Shapes.User(u); break;
					case "card_list": o[k] = Shapes.Cards(host, u); break;
					case "deck_list": o[k] = Shapes.Decks(u); break;
					case "item_list": o[k] = Shapes.Items(u); break;
					case "material_list": o[k] = Shapes.Materials(u); break;
					case "jewel_list": o[k] = Shapes.Jewels(u); break;
					case "ability_list": o[k] = Shapes.Abilities(host, u); break;
				}
			}
			return o;
		}

		static List<ulong> Ids(string text)
		{
			var list = new List<ulong>();
			foreach (string s in (text ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				ulong v;
				if (ulong.TryParse(s.Trim(), out v)) list.Add(v);
			}
			return list;
		}

		// user_card_ids: "deckNo,id1,id2,id3" (several decks joined by '-'); 0 = empty slot.
		static JsonNode DeckUpdate(ApiRequest r)
		{
			ServerUser u = r.User;
			foreach (string part in r.Str("user_card_ids").Split('-'))
			{
				string[] f = part.Split(',');
				uint no;
				if (f.Length < 1 || !uint.TryParse(f[0], out no)) continue;
				UserDeck d = u.Deck(no);
				if (d == null) { d = new UserDeck { Id = r.Host.State.NextDeckId++, DeckNo = no, Name = "Party " + no }; u.Decks.Add(d); }
				for (int i = 0; i < 3; i++)
				{
					ulong id = 0;
					if (i + 1 < f.Length) ulong.TryParse(f[i + 1], out id);
					d.CardIds[i] = u.Card(id) != null ? id : 0;
				}
			}
			if (r.Has("use_deck_no")) u.DeckNo = (uint)r.Int("use_deck_no", (int)u.DeckNo);
			return With(r.Host, u, "deck_list", "user_data");
		}

		static JsonNode UserEdit(ApiRequest r)
		{
			ServerUser u = r.User;
			if (r.Has("user_name") && r.Str("user_name").Length > 0) u.Name = r.Str("user_name");
			if (r.Has("user_comment")) u.Comment = r.Str("user_comment");
			return With(r.Host, u, "user_data");
		}

		static JsonNode UserStatus(ApiRequest r)
		{
			ServerUser u = r.User;
			int follows = u.Follows.Count;
			int followers = r.Host.State.Users.Values.Count(x => x.Follows.Contains(u.Id));
			return new JsonObject
			{
				["status"] = new JsonObject
				{
					["login_count"] = u.LoginCount, ["total_login_count"] = u.TotalLoginCount, ["total_fp"] = u.Fp, ["total_zill"] = u.Zill,
					["total_mana"] = u.Mana, ["total_exp"] = u.Exp, ["total_abp"] = u.Abp, ["single_play_count"] = u.ClearedSteps.Count,
					["single_clear_count"] = u.ClearedSteps.Count, ["max_damage"] = 0, ["max_chain"] = 0, ["limit_break_count"] = 0,
					["host_count"] = 0, ["guest_count"] = 0, ["enhance_count"] = 0, ["evolution_count"] = 0, ["book_count"] = u.Book.Count,
					["friend_count"] = follows + followers, ["max_friend"] = u.MaxFriend, ["follow_count"] = follows, ["max_follow_count"] = u.MaxFriend,
					["follower_count"] = followers, ["max_follower_count"] = u.MaxFriend, ["max_card"] = u.MaxCard, ["max_max_card"] = 300,
					["invitation_code"] = u.InvitationCode,
				},
			};
		}

		// apbp "ap" or "bp": refills it for 1 ore.
		static JsonNode UserRecover(ApiRequest r)
		{
			ServerUser u = r.User;
			if (u.Ore < 1) throw new ApiException(301, "Not enough ore.");
			u.Ore -= 1;
			if (r.Str("apbp").ToLowerInvariant().Contains("bp")) u.BpNow = u.BpMax; else u.ApNow = u.ApMax;
			var o = With(r.Host, u, "user_data");
			o["used_ore"] = new JsonObject { ["free"] = 1, ["purchased"] = 0 };
			return o;
		}

		static JsonNode AddMaxCard(ApiRequest r)
		{
			ServerUser u = r.User;
			if (u.Ore < 1) throw new ApiException(301, "Not enough ore.");
			u.Ore -= 1;
			u.MaxCard += 5;
			var o = With(r.Host, u, "user_data");
			o["used_ore"] = new JsonObject { ["free"] = 1, ["purchased"] = 0 };
			return o;
		}

		static UserCard OwnCard(ServerUser u, ulong id)
		{
			UserCard c = u.Card(id);
			if (c == null) throw new ApiException(500, "Guardian not found.");
			return c;
		}

		static JsonNode UpdateFavorite(ApiRequest r)
		{
			ServerUser u = r.User;
			UserCard c = OwnCard(u, r.ULong("usr_user_card_id"));
			c.Favorite = !c.Favorite;
			return With(r.Host, u, "card_list");
		}

		static void RemoveCards(ServerUser u, IEnumerable<ulong> ids)
		{
			var set = new HashSet<ulong>(ids);
			u.Cards.RemoveAll(c => set.Contains(c.Id));
			foreach (var d in u.Decks)
			{
				for (int i = 0; i < 3; i++) if (set.Contains(d.CardIds[i])) d.CardIds[i] = 0;
			}
		}

		static JsonNode CardSell(ApiRequest r)
		{
			ServerUser u = r.User;
			uint total = 0;
			var ids = Ids(r.Str("usr_user_card_ids"));
			foreach (ulong id in ids)
			{
				UserCard c = OwnCard(u, id);
				total += JsonRead.U32(r.Host.Master.Row("mst_card", c.MstCardId), "sell_mana");
			}
			RemoveCards(u, ids);
			u.Mana += total;
			var o = With(r.Host, u, "user_data", "card_list");
			o["total_sell_mana"] = total;
			return o;
		}

		static JsonNode EquipJewel(ApiRequest r)
		{
			ServerUser u = r.User;
			UserCard c = OwnCard(u, r.ULong("usr_user_card_id"));
			ulong jewel = r.ULong("usr_user_jewel_id");
			if (jewel != 0)
			{
				if (!u.Jewels.Any(j => j.Id == jewel)) throw new ApiException(500, "Jewel not found.");
				foreach (var other in u.Cards) if (other.JewelId == jewel) other.JewelId = 0;
			}
			c.JewelId = jewel;
			return With(r.Host, u, "card_list");
		}

		// Level from the exp table of mst_card_level (rarity, growth), up to the card's limit.
		static void ApplyExp(GameServerHost host, UserCard c)
		{
			uint limit = JsonRead.U32(host.Master.Row("mst_card", c.MstCardId), "max_lv") + c.LimitBreakCount * 5;
			foreach (var row in host.State.CardLevels(c.MstCardId).OrderBy(x => JsonRead.U32(x, "lv")))
			{
				uint lv = JsonRead.U32(row, "lv");
				if (lv <= limit && JsonRead.U32(row, "exp") <= c.Exp && lv > c.Lv) c.Lv = lv;
			}
		}

		static JsonNode LevelUp(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			UserCard c = OwnCard(u, r.ULong("base_user_card_id"));
			JsonObject before = Shapes.Card(host, u, c);
			var ids = Ids(r.Str("usr_user_card_ids")).Where(id => id != c.Id).ToList();
			uint exp = 0, cost = 0, breaks = 0;
			JsonObject baseMst = host.Master.Row("mst_card", c.MstCardId);
			foreach (ulong id in ids)
			{
				UserCard material = OwnCard(u, id);
				JsonObject m = host.Master.Row("mst_card", material.MstCardId);
				// as the client shows it: the material's exp times its level, x1.2 for the base card's element
				double work = JsonRead.U32(m, "material_exp") * (double)material.Lv;
				if (JsonRead.U32(m, "element_cd") == JsonRead.U32(baseMst, "element_cd")) work *= 1.2;
				exp += (uint)Math.Ceiling(work);
				cost += 100 * c.Lv;   // as the client shows it: the base card's level x 100 a material
				if (material.MstCardId == c.MstCardId) breaks++;
			}
			if (u.Mana < cost) throw new ApiException(302, "Not enough soul.");
			u.Mana -= cost;
			RemoveCards(u, ids);
			// each material of the same guardian breaks the base card's limit once (4 at most)
			if (JsonRead.U32(baseMst, "limit_break_flag") != 0) c.LimitBreakCount = Math.Min(4u, c.LimitBreakCount + breaks);
			c.Exp += exp;
			ApplyExp(host, c);
			var o = With(host, u, "card_list", "item_list");
			o["mana"] = u.Mana;
			o["success_rank"] = 1;
			o["before_card_data"] = before;
			o["base_user_card_id"] = c.Id;
			o["add_exp"] = exp;
			return o;
		}

		// Uses the limit-break item (item_cd 2, item_type_cd 101): as many as mst_limit_break_item_count gives for the rarity.
		static JsonNode LimitBreakItem(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			UserCard c = OwnCard(u, r.ULong("base_user_card_id"));
			JsonObject before = Shapes.Card(host, u, c);
			uint rarity = JsonRead.U32(host.Master.Row("mst_card", c.MstCardId), "rarity");
			uint need = Math.Max(1u, JsonRead.U32(host.Master.Rows("mst_limit_break_item_count").FirstOrDefault(x => JsonRead.U32(x, "rarity") == rarity), "num"));
			var item = host.Master.Rows("mst_item").FirstOrDefault(x => JsonRead.U32(x, "item_cd") == 2 && JsonRead.U32(x, "item_type_cd") == 101);
			ulong itemId = JsonRead.U64(item, "mst_item_id");
			uint have;
			u.Items.TryGetValue(itemId, out have);
			if (item == null || have < need) throw new ApiException(303, "Not enough limit-break items.");
			u.Items[itemId] = have - need;
			c.LimitBreakCount++;
			var o = With(host, u, "card_list", "item_list");
			o["mana"] = u.Mana;
			o["before_card_data"] = before;
			o["base_user_card_id"] = c.Id;
			return o;
		}

		static JsonNode Evolution(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			UserCard c = OwnCard(u, r.ULong("base_user_card_id"));
			JsonObject mst = host.Master.Row("mst_card", c.MstCardId);
			ulong to = JsonRead.U64(mst, "evolution_mst_card_id");
			if (to == 0 || host.Master.Row("mst_card", to) == null) throw new ApiException(304, "This guardian cannot evolve.");
			var ids = Ids(r.Str("usr_user_card_ids")).Where(id => id != c.Id).ToList();
			foreach (ulong id in ids) OwnCard(u, id);
			// as the client shows it: the card's level cap x 100 x 1.5 a material
			uint cost = (uint)((JsonRead.U32(mst, "max_lv") + c.LimitBreakCount * 5) * 100 * 1.5 * ids.Count);
			if (u.Mana < cost) throw new ApiException(302, "Not enough soul.");
			u.Mana -= cost;
			RemoveCards(u, ids);
			c.MstCardId = to;
			c.Lv = 1;
			c.Exp = 0;
			c.IsNew = true;
			u.Book.Add(to);
			var o = With(host, u, "card_list", "deck_list");
			o["mana"] = u.Mana;
			o["card_data"] = Shapes.Card(host, u, c);
			return o;
		}

		static JsonNode BookCardList(ApiRequest r)
		{
			ServerUser u = r.User;
			var list = new JsonArray();
			foreach (ulong id in u.Book.OrderBy(x => x))
			{
				list.Add(new JsonObject { ["mst_card_id"] = id, ["have_flag"] = u.Cards.Any(c => c.MstCardId == id) ? 1 : 0, ["new_flag"] = 0 });
			}
			return new JsonObject { ["book_card_list"] = list };
		}

		// ability_set_list: [{action_cd, total_abp}] (the new totals); the points come from the user's abp.
		static JsonNode AbilitySet(ApiRequest r)
		{
			ServerUser u = r.User;
			var list = JsonNode.Parse(r.Str("ability_set_list", "[]")) as JsonArray ?? new JsonArray();
			foreach (JsonObject a in list.OfType<JsonObject>())
			{
				byte cd = (byte)JsonRead.U32(a, "action_cd");
				uint total = JsonRead.U32(a, "total_abp");
				uint had;
				u.Abilities.TryGetValue(cd, out had);
				if (total > had)
				{
					uint add = total - had;
					if (add > u.Abp) throw new ApiException(305, "Not enough ability points.");
					u.Abp -= add;
				}
				u.Abilities[cd] = total;
			}
			return With(r.Host, u, "user_data", "ability_list");
		}

		static JsonNode JewelSell(ApiRequest r)
		{
			ServerUser u = r.User;
			foreach (ulong id in Ids(r.Str("usr_user_jewel_ids")))
			{
				var j = u.Jewels.FirstOrDefault(x => x.Id == id);
				if (j == null) continue;
				u.Zill += JsonRead.U32(r.Host.Master.Row("mst_jewel", j.MstJewelId), "sell_zill");
				u.Jewels.Remove(j);
				foreach (var c in u.Cards) if (c.JewelId == id) c.JewelId = 0;
			}
			return With(r.Host, u, "user_data", "jewel_list", "card_list");
		}

		static JsonObject Present(UserPresent p)
		{
			return new JsonObject
			{
				["usr_user_present_id"] = p.Id, ["title"] = p.Title, ["message"] = p.Message, ["present_cd"] = p.PresentCd,
				["present_id"] = p.PresentId, ["present_count"] = p.Count, ["ore_unit_price"] = 0, ["read_flag"] = p.Read ? 1 : 0,
				["protect_flag"] = p.Protect ? 1 : 0, ["get_date"] = Shapes.Date(p.GetDate),
			};
		}

		const int PresentPage = 20;

		static JsonArray Presents(ServerUser u, int page)
		{
			return new JsonArray(u.Presents.OrderByDescending(p => p.Id).Skip(page * PresentPage).Take(PresentPage).Select(p => (JsonNode)Present(p)).ToArray());
		}

		static JsonNode PresentList(ApiRequest r)
		{
			ServerUser u = r.User;
			return new JsonObject { ["present_list"] = Presents(u, r.Int("page")) };
		}

		static JsonObject ReceiveResult(GameServerHost host, ServerUser u, List<UserCard> added)
		{
			var o = With(host, u, "user_data", "item_list", "jewel_list", "material_list", "card_list");
			// only when cards came: the client's detail popup takes the list's first card when the key is there
			if (added.Count > 0) o["add_card_list"] = new JsonArray(added.Select(c => (JsonNode)Shapes.Card(host, u, c)).ToArray());
			o["present_unread_count"] = u.Presents.Count(p => !p.Read);
			o["present_count"] = u.Presents.Count;
			return o;
		}

		static List<UserCard> Receive(GameServerHost host, ServerUser u, UserPresent p)
		{
			int before = u.Cards.Count;
			GivePresent(host, u, p.PresentCd, p.PresentId, p.Count);
			p.Read = true;   // a received present stays in the box, read, until deleted
			return u.Cards.Skip(before).ToList();
		}

		static JsonNode PresentReceive(ApiRequest r)
		{
			ServerUser u = r.User;
			var p = u.Presents.FirstOrDefault(x => x.Id == r.ULong("usr_user_present_id"));
			if (p == null || p.Read) throw new ApiException(600, "This present has already been received.");
			if (p.PresentCd == 1 && u.Cards.Count >= u.MaxCard) throw new ApiException(601, "Your guardian box is full.");
			return ReceiveResult(r.Host, u, Receive(r.Host, u, p));
		}

		static JsonNode PresentAllReceive(ApiRequest r)
		{
			ServerUser u = r.User;
			var added = new List<UserCard>();
			int count = 0;
			foreach (var p in u.Presents.Where(x => !x.Protect && !x.Read).ToList())
			{
				if (p.PresentCd == 1 && u.Cards.Count >= u.MaxCard) continue;
				added.AddRange(Receive(r.Host, u, p));
				count++;
			}
			var o = ReceiveResult(r.Host, u, added);
			o["message"] = count + " presents received.";
			o["present_list"] = Presents(u, 0);
			return o;
		}

		static JsonNode PresentDelete(ApiRequest r)
		{
			ServerUser u = r.User;
			int removed;
			if (r.Int("all_delete_flag") != 0) removed = u.Presents.RemoveAll(p => !p.Protect);
			else removed = u.Presents.RemoveAll(p => p.Id == r.ULong("usr_user_present_id"));
			return new JsonObject { ["present_list"] = Presents(u, 0), ["message"] = removed + " presents deleted." };
		}

		static JsonNode PresentProtect(ApiRequest r)
		{
			ServerUser u = r.User;
			var p = u.Presents.FirstOrDefault(x => x.Id == r.ULong("usr_user_present_id"));
			if (p != null) { p.Protect = r.Int("protect_flag") != 0; p.Read = true; }
			return new JsonObject();
		}

		// By player id (the 8-digit invitation code the status screen shows) or by a part of the name; 30 a page.
		static JsonNode FollowSearch(ApiRequest r)
		{
			ServerUser u = r.User;
			string name = r.Str("user_name");
			ulong pid = r.ULong("player_id");
			var found = r.Host.State.Users.Values.Concat(r.Host.State.Npcs).Where(x => x.Id != u.Id
				&& (pid != 0 ? x.InvitationCode == pid : (name.Length == 0 || x.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)));
			var list = new JsonArray(found.Skip(r.Int("page") * 30).Take(30).Select(x => (JsonNode)Shapes.Supporter(r.Host, u, x)).ToArray());
			return new JsonObject { ["profile_list"] = list };
		}

		static JsonNode Follow(ApiRequest r, bool follow)
		{
			ServerUser u = r.User;
			ulong id = r.ULong("follow_user_id");
			ServerUser other = r.Host.State.FindUser(id);
			if (other == null || other.Id == u.Id) throw new ApiException(700, "Player not found.");
			if (follow)
			{
				if (!u.Follows.Contains(id) && u.Follows.Count >= u.MaxFriend) throw new ApiException(701, "You follow too many players.");
				u.Follows.Add(id);
			}
			else
			{
				u.Follows.Remove(id);
			}
			var list = new JsonArray();
			foreach (ulong f in u.Follows)
			{
				ServerUser x = r.Host.State.FindUser(f);
				if (x != null) list.Add(Shapes.Supporter(r.Host, u, x));
			}
			foreach (ServerUser x in r.Host.State.Users.Values.Where(x => x.Follows.Contains(u.Id) && !u.Follows.Contains(x.Id)))
			{
				list.Add(Shapes.Supporter(r.Host, u, x));
			}
			return new JsonObject { ["profile_list"] = list };
		}

		static JsonArray Factories(ServerUser u)
		{
			return new JsonArray(u.Factories.Select(f => (JsonNode)new JsonObject
			{
				["factory_cd"] = f.FactoryCd, ["lv"] = f.Lv, ["build_comp_date"] = Shapes.Date(f.BuildCompDate), ["status_cd"] = f.StatusCd,
			}).ToArray());
		}

		static JsonNode KingdomIndex(ApiRequest r)
		{
			ServerUser u = r.User;
			var m = r.Host.Master;
			var cleared = m.Rows("mst_stage").Select(s => JsonRead.U64(s, "mst_stage_id")).Where(sid =>
			{
				var steps = m.Rows("mst_quest").Where(q => JsonRead.U64(q, "mst_stage_id") == sid)
					.SelectMany(q => m.Rows("mst_quest_step").Where(st => JsonRead.U64(st, "mst_quest_id") == JsonRead.U64(q, "mst_quest_id"))).ToList();
				return steps.Count > 0 && steps.All(st => u.ClearedSteps.Contains(JsonRead.U64(st, "mst_quest_step_id")));
			});
			var o = With(r.Host, u, "material_list");
			o["factory_list"] = Factories(u);
			o["clear_stage_ids"] = string.Join(",", cleared);
			o["twitter_cure_flag"] = u.TwitterCureUsed ? 0 : 1;
			o["twitter_message"] = "I am building my kingdom!";
			return o;
		}

		// Building factories whose time has come go up a level.
		static JsonNode BuildComplete(ApiRequest r)
		{
			ServerUser u = r.User;
			foreach (var f in u.Factories.Where(f => f.StatusCd == 1 && f.BuildCompDate <= DateTime.Now))
			{
				f.Lv++;
				f.StatusCd = 0;
			}
			return new JsonObject { ["factory_list"] = Factories(u) };
		}

		static bool TakeMaterials(ServerUser u, JsonObject row)
		{
			for (int i = 1; i <= 5; i++)
			{
				ulong id = JsonRead.U64(row, "mst_material_id" + i);
				uint n = JsonRead.U32(row, "material_count" + i);
				uint have;
				u.Materials.TryGetValue(id, out have);
				if (id != 0 && have < n) return false;
			}
			for (int i = 1; i <= 5; i++)
			{
				ulong id = JsonRead.U64(row, "mst_material_id" + i);
				if (id != 0) u.Materials[id] -= JsonRead.U32(row, "material_count" + i);
			}
			return true;
		}

		static JsonNode LevelupFactory(ApiRequest r)
		{
			ServerUser u = r.User;
			uint cd = (uint)r.Int("factory_cd");
			var f = u.Factories.FirstOrDefault(x => x.FactoryCd == cd);
			if (f == null || f.StatusCd == 1) throw new ApiException(800, "This building is busy.");
			var row = r.Host.Master.Rows("mst_factory_level").FirstOrDefault(x => JsonRead.U32(x, "factory_cd") == cd && JsonRead.U32(x, "lv") == f.Lv + 1);
			if (row == null) throw new ApiException(801, "This building is at its highest level.");
			uint zill = JsonRead.U32(row, "need_zill");
			if (u.Zill < zill) throw new ApiException(802, "Not enough zill.");
			if (!TakeMaterials(u, row)) throw new ApiException(803, "Not enough materials.");
			u.Zill -= zill;
			f.StatusCd = 1;
			f.BuildCompDate = DateTime.Now.AddSeconds(JsonRead.U64(row, "need_second"));
			var o = With(r.Host, u, "user_data", "material_list");
			o["factory_list"] = Factories(u);
			return o;
		}

		static JsonNode MakeItem(ApiRequest r)
		{
			ServerUser u = r.User;
			var row = r.Host.Master.Row("mst_factory_recipe", r.ULong("mst_factory_recipe_id"));
			if (row == null) throw new ApiException(804, "Unknown recipe.");
			uint count = (uint)Math.Max(1, r.Int("count", 1));
			// All or nothing: the whole batch must be affordable.
			for (int i = 1; i <= 5; i++)
			{
				uint have;
				u.Materials.TryGetValue(JsonRead.U64(row, "mst_material_id" + i), out have);
				if (JsonRead.U64(row, "mst_material_id" + i) != 0 && have < JsonRead.U32(row, "material_count" + i) * count) throw new ApiException(803, "Not enough materials.");
			}
			if (u.Zill < JsonRead.U32(row, "need_zill") * count) throw new ApiException(802, "Not enough zill.");
			for (uint i = 0; i < count; i++)
			{
				uint zill = JsonRead.U32(row, "need_zill");
				if (u.Zill < zill) throw new ApiException(802, "Not enough zill.");
				if (!TakeMaterials(u, row)) throw new ApiException(803, "Not enough materials.");
				u.Zill -= zill;
				GivePresent(r.Host, u, JsonRead.U32(row, "present_cd"), JsonRead.U64(row, "present_id"), Math.Max(1u, JsonRead.U32(row, "present_count")));
			}
			return With(r.Host, u, "user_data", "card_list", "item_list", "jewel_list", "material_list");
		}

		// Gathering at the farm (3), mine (4), forest (5) or river (6): one stamina point for a few of one material.
		static JsonNode ReceiveFactory(ApiRequest r)
		{
			ServerUser u = r.User;
			uint cd = (uint)r.Int("factory_cd");
			var f = u.Factories.FirstOrDefault(x => x.FactoryCd == cd);
			if (u.MpNow == 0) throw new ApiException(805, "You are too tired to gather.");
			u.MpNow--;
			uint lv = f != null ? f.Lv : 1;
			var mats = r.Host.Master.Rows("mst_material");
			var drops = new JsonArray();
			if (mats.Count > 0)
			{
				// farm: herb, mine: stone, forest: wood, river: fish (when those rows exist)
				ulong[] byFactory = { 4, 2, 1, 5 };
				ulong id = cd >= 3 && cd <= 6 && r.Host.Master.Row("mst_material", byFactory[cd - 3]) != null ? byFactory[cd - 3] : JsonRead.U64(mats[(int)(cd % (uint)mats.Count)], "mst_material_id");
				r.Host.State.AddMaterial(u, id, lv + 1);
				drops.Add(new JsonObject { ["present_cd"] = 3, ["present_id"] = id, ["present_count"] = lv + 1 });
			}
			u.LastFactoryReceive = DateTime.Now;
			var o = With(r.Host, u, "user_data", "material_list");
			o["drop_list"] = drops;
			return o;
		}

		static JsonNode TwitterCure(ApiRequest r)
		{
			ServerUser u = r.User;
			if (u.TwitterCureUsed) throw new ApiException(806, "Stamina was already restored.");
			u.TwitterCureUsed = true;
			u.MpNow = u.MpMax;
			return With(r.Host, u, "user_data");
		}

		static JsonArray ShopList()
		{
			var list = new JsonArray();
			int[][] packs = { new[] { 1, 1, 120 }, new[] { 2, 6, 600 }, new[] { 3, 12, 1200 } };
			foreach (int[] p in packs)
			{
				list.Add(new JsonObject
				{
					["mst_product_id"] = p[0], ["device_cd"] = 1, ["product_code"] = "ore_pack_" + p[0], ["product_add_num"] = p[1],
					["product_price"] = p[2], ["product_name"] = p[1] + " ore", ["product_text"] = "A pack of " + p[1] + " ore.",
					["product_img"] = "", ["bonus_num"] = 0,
				});
			}
			return list;
		}

		// The receipt is not checked: the pack named by the receipt's productId is added.
		static JsonNode PurchaseBuy(ApiRequest r)
		{
			ServerUser u = r.User;
			uint add = 1;
			var receipt = JsonNode.Parse(r.Str("receipt_json", "{}")) as JsonObject;
			string product = JsonRead.Str(receipt, "productId");
			// A receipt already turned into ore (resent after the reply was lost) is answered 203, and adds nothing.
			if (!u.PaidOrders.Add(JsonRead.Str(receipt, "orderId"))) throw new ApiException(203, "This purchase has already been processed.");
			foreach (JsonObject p in ShopList().OfType<JsonObject>())
			{
				if (JsonRead.Str(p, "product_code") == product) add = JsonRead.U32(p, "product_add_num");
			}
			u.Ore += add;
			var o = With(r.Host, u, "user_data");
			o["add_num"] = add;
			o["purchase_shop_list"] = ShopList();
			return o;
		}

		// Drop lists of a step: the boss and what its enemies can drop.
		static JsonNode QuestInfo(ApiRequest r)
		{
			var m = r.Host.Master;
			JsonObject step = m.Row("mst_quest_step", r.ULong("mst_quest_step_id"));
			if (step == null) throw new ApiException(400, "This quest is not available.");
			var cards = new JsonArray();
			var mats = new JsonArray();
			foreach (string col in new[] { "zako_enemy_team_class_id", "boss_enemy_team_class_id" })
			{
				JsonObject e = m.Row("mst_enemy", JsonRead.U64(step, col));
				ulong card = JsonRead.U64(e, "drop_mst_card_id"), mat = JsonRead.U64(e, "drop_mst_material_id");
				if (card != 0 && !cards.Any(x => (ulong)x == card)) cards.Add(card);
				if (mat != 0 && !mats.Any(x => (ulong)x == mat)) mats.Add(mat);
			}
			return new JsonObject
			{
				["boss_mst_enemy_id"] = JsonRead.U64(step, "boss_enemy_team_class_id"),
				["mst_card_id"] = cards,
				["mst_item_id"] = new JsonArray(),
				["mst_material_id"] = mats,
			};
		}

		// The events: each one's opening story (the home banner links event 1).
		static readonly Dictionary<ulong, string> EventStories = new Dictionary<ulong, string> { [1] = "ME_01_001" };

		// The story of the event sent; the user has seen it from now on (my page's event_list).
		static JsonNode EventStory(ApiRequest r)
		{
			ServerUser u = r.User;
			ulong id = r.ULong("mst_event_id");
			string story;
			if (!EventStories.TryGetValue(id, out story)) throw new ApiException(400, "This event is not available.");
			u.EventStoriesRead.Add(id);
			return new JsonObject { ["event_data"] = new JsonObject { ["start_scenario_id"] = story } };
		}
	}
}
