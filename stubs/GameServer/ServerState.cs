// Stand-in for the game server's database: users and what they own, kept in memory (own code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class UserCard
	{
		public ulong Id;
		public ulong MstCardId;
		public uint Lv = 1;
		public uint Exp;
		public uint LimitBreakCount;
		public uint SkillLv = 1;
		public ulong JewelId;
		public bool Favorite;
		public bool IsNew = true;
		public DateTime GetDate = DateTime.Now;
	}

	public class UserDeck
	{
		public ulong Id;
		public uint DeckNo;
		public string Name = "";
		public ulong[] CardIds = new ulong[3];
	}

	public class UserJewel
	{
		public ulong Id;
		public ulong MstJewelId;
	}

	public class UserPresent
	{
		public ulong Id;
		public string Title = "";
		public string Message = "";
		public uint PresentCd;
		public ulong PresentId;
		public uint Count;
		public bool Read;
		public bool Protect;
		public DateTime GetDate = DateTime.Now;
	}

	public class UserFactory
	{
		public uint FactoryCd;
		public uint Lv;
		public DateTime BuildCompDate = DateTime.Now;
		public uint StatusCd;
	}

	public class ServerUser
	{
		public ulong Id;
		public string Name = "";
		public string Comment = "";
		public string LoginHash = "";
		public ulong InvitationCode;
		public string TransferCode;
		public string TransferPassword;
		public string DeviceUniqueCode = "";
		public uint MasterVersion;
		public int TutorialProgress = 1;
		public string TutorialProgress2 = "00000000000";
		public uint Lv = 1, Exp, DeckNo = 1, MaxCost = 30, MaxCard = 50, MaxFriend = 20;
		public byte RegulationCd;   // login's regulation_cd: not 0 turns the campaign and invite entries off
		public HashSet<string> UsedCodes = new HashSet<string>();   // campaign codes entered, and "invite" once invited
		public string PushToken;     // push/registPushToken
		public uint PushFlag = 1;    // push/registPushFlag: 1 on, 0 off
		public uint Ore = 10, Zill = 5000, Mana = 5000, Fp = 500, Abp = 3;
		public uint ApNow = 20, ApMax = 20, BpNow = 3, BpMax = 3, MpNow = 10, MpMax = 10;
		// AP and BP come back one point each base time (seconds) while below the maximum; the heal times are the next point's.
		public const int ApBaseTime = 300, BpBaseTime = 1800;
		public DateTime ApHealTime = DateTime.Now.AddSeconds(ApBaseTime), BpHealTime = DateTime.Now.AddSeconds(BpBaseTime);
		public DateTime LastLogin = DateTime.MinValue;
		public uint LoginCount, TotalLoginCount;
		public DateTime BonusDay = DateTime.MinValue;   // the day whose login bonus user/loginBonus gave
		public List<UserCard> Cards = new List<UserCard>();
		public List<UserDeck> Decks = new List<UserDeck>();
		public Dictionary<ulong, uint> Items = new Dictionary<ulong, uint>();
		public Dictionary<ulong, uint> Materials = new Dictionary<ulong, uint>();
		public List<UserJewel> Jewels = new List<UserJewel>();
		public Dictionary<byte, uint> Abilities = new Dictionary<byte, uint>();   // action_cd -> total_abp
		public List<UserPresent> Presents = new List<UserPresent>();
		public List<UserFactory> Factories = new List<UserFactory>();
		public HashSet<ulong> Follows = new HashSet<ulong>();
		public HashSet<ulong> ClearedSteps = new HashSet<ulong>();
		public HashSet<ulong> Book = new HashSet<ulong>();      // every mst_card_id ever owned
		public HashSet<ulong> EventStoriesRead = new HashSet<ulong>();   // the events whose story event/story has given
		public DateTime LastFactoryReceive = DateTime.MinValue;
		public bool TwitterCureUsed;
		public HashSet<string> PaidOrders = new HashSet<string>();   // store order ids whose ore purchase/buy has added
		// The last quest/start result and quest/result result, replayed by tutorial/tutorialResponse.
		public System.Text.Json.Nodes.JsonNode LastQuestStart;
		public System.Text.Json.Nodes.JsonNode LastQuestResult;
		public ulong CurrentQuestStepId;
		public ulong CurrentHelperId;   // the helper of the quest in play (offered for following at its result)

		// Gives the AP and BP points due by now; at the maximum the next point counts from now.
		public void Heal()
		{
			Heal(ref ApNow, ApMax, ref ApHealTime, ApBaseTime);
			Heal(ref BpNow, BpMax, ref BpHealTime, BpBaseTime);
		}

		static void Heal(ref uint now, uint max, ref DateTime next, int seconds)
		{
			DateTime t = DateTime.Now;
			if (now < max && next <= t)
			{
				uint due = (uint)((t - next).TotalSeconds / seconds) + 1;
				now = Math.Min(max, now + due);
				next = next.AddSeconds(due * seconds);
			}
			if (now >= max) next = t.AddSeconds(seconds);
		}

		public UserCard Card(ulong id) { return Cards.FirstOrDefault(c => c.Id == id); }
		public UserDeck Deck(uint no) { return Decks.FirstOrDefault(d => d.DeckNo == no); }
	}

	public class ServerState
	{
		private readonly GameServerHost host;
		private readonly Random random = new Random();
		public readonly Dictionary<ulong, ServerUser> Users = new Dictionary<ulong, ServerUser>();
		// Players the server offers as helpers (not logged in; the tutorial's helper included).
		public readonly List<ServerUser> Npcs = new List<ServerUser>();
		public ulong NextUserId = 100001;
		public ulong NextCardId = 1;
		public ulong NextDeckId = 1;
		public ulong NextJewelId = 1;
		public ulong NextPresentId = 1;
		public ulong NextEnemyUniqueId = 1;
		public ulong NextTeamId = 1;
		public readonly List<ServerTeam> Teams = new List<ServerTeam>();

		public ServerState(GameServerHost host)
		{
			this.host = host;
		}

		public ServerUser FindUser(ulong id)
		{
			ServerUser u;
			// every call of a user's finds it here, with the AP and BP due by now
			if (Users.TryGetValue(id, out u)) { u.Heal(); return u; }
			return Npcs.FirstOrDefault(n => n.Id == id);
		}

		public string NewHash()
		{
			return Guid.NewGuid().ToString("N");
		}

		public ulong NewInvitationCode()
		{
			return (ulong)random.Next(10000000, 99999999);
		}

		public int Random(int min, int max) { return random.Next(min, max); }

		public ServerUser CreateUser(string name)
		{
			var u = new ServerUser { Id = NextUserId++, Name = name, LoginHash = NewHash(), InvitationCode = NewInvitationCode() };
			u.Comment = "";
			foreach (var row in host.Master.Rows("mst_card").Where(r => JsonRead.U32(r, "starter") != 0).Take(3))
			{
				AddCard(u, JsonRead.U64(row, "mst_card_id"));
			}
			if (u.Cards.Count == 0)
			{
				foreach (var row in host.Master.Rows("mst_card").Take(3)) AddCard(u, JsonRead.U64(row, "mst_card_id"));
			}
			for (uint no = 1; no <= 5; no++)
			{
				var deck = new UserDeck { Id = NextDeckId++, DeckNo = no, Name = "Party " + no };
				if (no == 1)
				{
					for (int i = 0; i < 3 && i < u.Cards.Count; i++) deck.CardIds[i] = u.Cards[i].Id;
				}
				u.Decks.Add(deck);
			}
			for (byte a = 1; a <= 8; a++) u.Abilities[a] = 0;
			foreach (var row in host.Master.Rows("mst_material").Where(r => JsonRead.U32(r, "rarity") <= 2)) AddMaterial(u, JsonRead.U64(row, "mst_material_id"), 5);
			foreach (var row in host.Master.Rows("mst_item").Where(r => JsonRead.U32(r, "item_cd") == 1)) AddItem(u, JsonRead.U64(row, "mst_item_id"), 3);
			u.Presents.Add(new UserPresent { Id = NextPresentId++, Title = "Welcome gift", Message = "Thank you for playing!", PresentCd = 6, Count = 10 });
			u.Presents.Add(new UserPresent { Id = NextPresentId++, Title = "Welcome guardian", Message = "A new friend joins you.", PresentCd = 1, PresentId = 106, Count = 1 });
			u.Presents.Add(new UserPresent { Id = NextPresentId++, Title = "Welcome potions", Message = "For your first quests.", PresentCd = 4, PresentId = 201, Count = 2 });
			for (uint cd = 1; cd <= 6; cd++) u.Factories.Add(new UserFactory { FactoryCd = cd, Lv = 1, StatusCd = 0 });
			Users[u.Id] = u;
			return u;
		}

		// A returning player unknown to this run: a fresh account under the client's id, tutorial done.
		public ServerUser AdoptUser(ulong id, string loginHash)
		{
			ulong next = NextUserId;
			NextUserId = id;
			ServerUser u = CreateUser("Player " + id);
			NextUserId = Math.Max(next, id + 1);
			if (!string.IsNullOrEmpty(loginHash)) u.LoginHash = loginHash;
			u.TutorialProgress = 999;
			u.TutorialProgress2 = "11111111111";
			u.MasterVersion = host.MasterVersion;
			return u;
		}

		public UserCard AddCard(ServerUser u, ulong mstCardId, uint lv = 1)
		{
			var c = new UserCard { Id = NextCardId++, MstCardId = mstCardId, Lv = lv, Exp = CardExp(mstCardId, lv) };
			u.Cards.Add(c);
			u.Book.Add(mstCardId);
			return c;
		}

		// A card's exp table: the rows of mst_card_level for its rarity and growth.
		public IEnumerable<JsonObject> CardLevels(ulong mstCardId)
		{
			JsonObject mst = host.Master.Row("mst_card", mstCardId);
			uint rarity = JsonRead.U32(mst, "rarity"), growth = JsonRead.U32(mst, "growth_speed_cd");
			return host.Master.Rows("mst_card_level").Where(x => JsonRead.U32(x, "rarity") == rarity && JsonRead.U32(x, "growth_speed_cd") == growth);
		}

		// The exp a card's level starts at.
		public uint CardExp(ulong mstCardId, uint lv)
		{
			return JsonRead.U32(CardLevels(mstCardId).FirstOrDefault(x => JsonRead.U32(x, "lv") == lv), "exp");
		}

		public void AddItem(ServerUser u, ulong mstItemId, uint count)
		{
			uint have;
			u.Items.TryGetValue(mstItemId, out have);
			u.Items[mstItemId] = have + count;
		}

		public void AddMaterial(ServerUser u, ulong mstMaterialId, uint count)
		{
			uint have;
			u.Materials.TryGetValue(mstMaterialId, out have);
			u.Materials[mstMaterialId] = have + count;
		}

		// A helper player the server offers (made once, on first use).
		public ServerUser Npc(int index)
		{
			while (Npcs.Count <= index)
			{
				int n = Npcs.Count;
				var npc = new ServerUser { Id = 900001 + (ulong)n, Name = "Helper " + (n + 1), Lv = 10 + (uint)n, Comment = "Glad to help!", LastLogin = DateTime.Now };
				var cards = host.Master.Rows("mst_card");
				if (cards.Count > 0)
				{
					var row = cards[(n + 3) % cards.Count];
					npc.Cards.Add(new UserCard { Id = NextCardId++, MstCardId = JsonRead.U64(row, "mst_card_id"), Lv = 10, Exp = CardExp(JsonRead.U64(row, "mst_card_id"), 10), IsNew = false });
				}
				Npcs.Add(npc);
			}
			return Npcs[index];
		}
	}
}
