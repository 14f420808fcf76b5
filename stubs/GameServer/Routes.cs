// Stand-in for the game server's API table: one small handler per api name (own code, written from the client's callers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Routes
	{
		public static void RegisterAll(GameServerHost host)
		{
			var h = host.Handlers;
			// Boot and account.
			h["download/downloadList"] = DownloadList;
			h["download/setUserMasterVersion"] = SetUserMasterVersion;
			h["user/regist"] = Regist;
			h["user/login"] = Login;
			h["mypage/check"] = r => new JsonObject();
			h["user/loginPw"] = LoginPw;
			h["user/issuanceCode"] = IssuanceCode;
			h["tutorial/step"] = TutorialStep;
			// Calls whose result the client ignores.
			h["push/registPushToken"] = r => { r.User.PushToken = r.Str("user_push_token"); return new JsonObject(); };
			h["push/registPushFlag"] = r => { r.User.PushFlag = (uint)r.Int("push_flag"); return new JsonObject(); };
			h["debug/changeParam"] = DebugChangeParam;
			// Home, tutorial and quests.
			h["mypage"] = Mypage;
			h["mypage/index_nowarning"] = Mypage;
			h["user/loginBonus"] = LoginBonus;
			h["tutorial/gachaList"] = GachaList;
			h["gacha/gachaList"] = GachaList;
			h["tutorial/gachaExec"] = GachaExec;
			h["gacha/exec"] = GachaExec;
			h["tutorial/tutorialHelperList"] = HelperList;
			h["follow/helperList"] = HelperList;
			h["quest/start"] = QuestStart;
			h["quest/result"] = QuestResult;
			h["quest/giveUp"] = QuestGiveUp;
			h["tutorial/tutorialResponse"] = TutorialResponse;
			RegisterMenus(host);
			RegisterPhoton(host);
		}

		// Every file when the client's master version differs from ours, none when it already has it.
		static JsonNode DownloadList(ApiRequest r)
		{
			bool upToDate = r.Has("master_version") && r.ULong("master_version") == r.Host.MasterVersion;
			return new JsonObject { ["download_list"] = upToDate ? new JsonArray() : r.Host.DownloadList(r.BaseUrl) };
		}

		static JsonNode SetUserMasterVersion(ApiRequest r)
		{
			r.User.MasterVersion = (uint)r.ULong("master_version");
			return new JsonObject();
		}

		static JsonNode Regist(ApiRequest r)
		{
			string name = r.Str("user_name").Trim();
			if (name.Length == 0) throw new ApiException(100, "Please enter a name.");
			ServerUser u = r.Host.State.CreateUser(name);
			u.MasterVersion = r.Host.MasterVersion;
			u.DeviceUniqueCode = r.Str("device_unique_code");
			return new JsonObject
			{
				["usr_user_id"] = u.Id,
				["user_login_hash"] = u.LoginHash,
				["invitation_code"] = u.InvitationCode,
			};
		}

		static JsonNode Login(ApiRequest r)
		{
			ServerUser u = r.User;
			// A take-over gave the user a new login hash: the device holding the old one is refused.
			if (r.Str("ulh") != u.LoginHash) throw new ApiException(1002, "This account is in use on another device.");
			DateTime now = DateTime.Now;
			bool newDay = u.LastLogin.Date != now.Date;
			if (newDay)
			{
				u.LoginCount = u.LastLogin.Date == now.Date.AddDays(-1) ? u.LoginCount + 1 : 1;
				u.TotalLoginCount++;
			}
			u.LastLogin = now;
			return new JsonObject
			{
				["login_bonus_flag"] = newDay ? 1 : 0,
				["fp_charge"] = 0,
				["fp_count"] = 0,
				["regulation_cd"] = u.RegulationCd,
				["tutorial_progress"] = u.TutorialProgress.ToString(),
				["tutorial_progress2"] = u.TutorialProgress2,
			};
		}

		// Take-over: the code and password issued by user/issuanceCode give back the same user.
		static JsonNode LoginPw(ApiRequest r)
		{
			string code = r.Str("transfer_code");
			string pw = r.Str("user_password");
			ServerUser u = r.Host.State.Users.Values.FirstOrDefault(x => x.TransferCode != null && x.TransferCode == code);
			if (u == null || u.TransferPassword != pw) throw new ApiException(200, "The take-over code or password is wrong.");
			u.LoginHash = r.Host.State.NewHash();
			u.TransferCode = null;
			u.MasterVersion = r.Host.MasterVersion;
			u.DeviceUniqueCode = r.Str("device_unique_code");
			return new JsonObject
			{
				["transfer_user_data"] = new JsonObject
				{
					["usr_user_id"] = u.Id,
					["user_login_hash"] = u.LoginHash,
					["user_name"] = u.Name,
					["invitation_code"] = u.InvitationCode,
				},
			};
		}

		static JsonNode IssuanceCode(ApiRequest r)
		{
			ServerUser u = r.User;
			string pw = r.Str("user_password");
			if (pw.Length == 0) throw new ApiException(100, "Please enter a password.");
			u.TransferPassword = pw;
			u.TransferCode = "TC" + u.Id + r.Host.State.Random(1000, 9999);
			return new JsonObject { ["transfer_data"] = new JsonObject { ["transfer_code"] = u.TransferCode } };
		}

		static JsonNode TutorialStep(ApiRequest r)
		{
			ServerUser u = r.User;
			u.TutorialProgress = r.Int("tutorial_progress", u.TutorialProgress);
			if (r.Has("tutorial_progress2") && r.Str("tutorial_progress2").Length > 0) u.TutorialProgress2 = r.Str("tutorial_progress2");
			return new JsonObject();
		}

		// Kind 1 sets user fields ({"lv":10}); kind 2 adds cards ({"add_card_list":[{mst_card_id,level,count,limit_break_count}]}).
		static JsonNode DebugChangeParam(ApiRequest r)
		{
			ServerUser u = r.User;
			var p = JsonNode.Parse(r.Str("param_json", "{}")) as JsonObject;
			if (p == null) return new JsonObject();
			var list = p["add_card_list"] as JsonArray;
			if (list != null)
			{
				foreach (JsonObject c in list.OfType<JsonObject>())
				{
					uint count = Math.Max(1u, JsonRead.U32(c, "count"));
					for (uint i = 0; i < count; i++)
					{
						var card = r.Host.State.AddCard(u, JsonRead.U64(c, "mst_card_id"), Math.Max(1u, JsonRead.U32(c, "level")));
						card.LimitBreakCount = JsonRead.U32(c, "limit_break_count");
					}
				}
			}
			foreach (var kv in p.Where(kv => kv.Value is JsonValue))
			{
				uint v = JsonRead.U32(p, kv.Key);
				switch (kv.Key)
				{
					// a level starts at its total_exp of mst_user_level; an exp sets the highest level it reaches
					case "lv": u.Lv = v; u.Exp = JsonRead.U32(r.Host.Master.Rows("mst_user_level").FirstOrDefault(x => JsonRead.U32(x, "lv") == v), "total_exp"); break;
					case "exp": u.Exp = v; u.Lv = r.Host.Master.Rows("mst_user_level").Where(x => JsonRead.U32(x, "total_exp") <= v).Select(x => JsonRead.U32(x, "lv")).Max(); break;
					case "ore": u.Ore = v; break;
					case "zill": u.Zill = v; break;
					case "mana": u.Mana = v; break;
					case "fp": u.Fp = v; break;
					case "abp": u.Abp = v; break;
					case "max_card": u.MaxCard = v; break;
					case "max_cost": u.MaxCost = v; break;
					case "ap_now": u.ApNow = v; break;
					case "bp_now": u.BpNow = v; break;
					case "tutorial_progress": u.TutorialProgress = (int)v; break;
				}
			}
			return new JsonObject();
		}
	}
}
