// Stand-in for the game server's side of multiplayer rooms: teams made, searched, committed and started (own code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class ServerTeam
	{
		public ulong Id;
		public ulong HostId;
		public ulong StepId;
		public string Keyword = "";
		public uint Status = 1;       // 1 Joinable, 9 Full, 14 Quest, 15 End, 90 Disbanded
		public List<ulong> Members = new List<ulong>();
	}

	public static partial class Routes
	{
		public static void RegisterPhoton(GameServerHost host)
		{
			var h = host.Handlers;
			h["photon/create"] = PhotonCreate;
			h["photon/search"] = PhotonSearch;
			h["photon/commit"] = PhotonCommit;
			h["photon/start"] = PhotonStart;
		}

		static JsonObject TeamShape(GameServerHost host, ServerUser viewer, ServerTeam t)
		{
			var m = host.Master;
			JsonObject step = m.Row("mst_quest_step", t.StepId);
			JsonObject quest = m.Row("mst_quest", JsonRead.U64(step, "mst_quest_id"));
			JsonObject stage = m.Row("mst_stage", JsonRead.U64(quest, "mst_stage_id"));
			ServerUser owner = host.State.FindUser(t.HostId);
			return new JsonObject
			{
				["trn_team_id"] = t.Id,
				["mst_world_id"] = JsonRead.U64(stage, "mst_world_id"),
				["mst_stage_id"] = JsonRead.U64(stage, "mst_stage_id"),
				["mst_quest_id"] = JsonRead.U64(quest, "mst_quest_id"),
				["mst_quest_step_id"] = t.StepId,
				["team_status_cd"] = t.Status,
				["max_slot"] = 4,
				["member_count"] = t.Members.Count,
				["min_lv"] = JsonRead.U32(quest, "multi_min_lv"),
				["profile_data"] = owner != null ? Shapes.Supporter(host, viewer, owner) : new JsonObject(),
			};
		}

		static JsonNode PhotonCreate(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			ulong stepId = r.ULong("mst_quest_step_id");
			if (host.Master.Row("mst_quest_step", stepId) == null) throw new ApiException(400, "This quest is not available.");
			var t = new ServerTeam { Id = host.State.NextTeamId++, HostId = u.Id, StepId = stepId, Keyword = r.Str("keyword") };
			t.Members.Add(u.Id);
			host.State.Teams.Add(t);
			return new JsonObject { ["team_data"] = TeamShape(host, u, t) };
		}

		static JsonNode PhotonSearch(ApiRequest r)
		{
			ServerUser u = r.User;
			GameServerHost host = r.Host;
			ulong world = r.ULong("mst_world_id");
			string keyword = r.Str("keyword");
			var list = new JsonArray();
			foreach (ServerTeam t in host.State.Teams.Where(t => t.Status == 1 && t.HostId != u.Id && t.Keyword == keyword))
			{
				JsonObject shape = TeamShape(host, u, t);
				if (world != 0 && JsonRead.U64(shape, "mst_world_id") != world) continue;
				list.Add(shape);
			}
			return new JsonObject { ["team_data_list"] = list };
		}

		static ServerTeam OwnTeam(ApiRequest r)
		{
			ServerTeam t = r.Host.State.Teams.FirstOrDefault(x => x.Id == r.ULong("trn_team_id"));
			if (t == null) throw new ApiException(900, "This team no longer exists.");
			return t;
		}

		// usr_user_ids: "host,id2,..." — the members who go on the quest.
		static JsonNode PhotonCommit(ApiRequest r)
		{
			ServerUser u = r.User;
			ServerTeam t = OwnTeam(r);
			t.Members = Ids(r.Str("usr_user_ids"));
			if (!t.Members.Contains(t.HostId)) t.Members.Insert(0, t.HostId);
			t.Status = 14;
			return new JsonObject { ["ready"] = 1 };
		}

		static JsonNode PhotonStart(ApiRequest r)
		{
			ServerUser u = r.User;
			ServerTeam t = OwnTeam(r);
			// the host pays the quest's BP (the room shows the cost to the host alone)
			uint bp = u.Id == t.HostId ? JsonRead.U32(r.Host.Master.Row("mst_quest_step", t.StepId), "use_bp") : 0;
			if (u.BpNow < bp) throw new ApiException(403, "Not enough BP.");
			u.BpNow -= bp;
			r.Form["mst_quest_step_id"] = t.StepId.ToString();
			r.Form["helper_usr_user_id"] = "0";
			var o = (JsonObject)QuestStart(r);
			o["ready"] = 1;
			o["sync_wait_second"] = 3.0;
			return o;
		}
	}
}
