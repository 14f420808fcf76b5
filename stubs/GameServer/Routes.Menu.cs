// Stand-in for the game server's campaign and invite code APIs (own code, written from the client's
// callers: MenuPopupCampaign). A code puts a present into the box; an unknown or used code is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Routes
	{
		// The campaign codes this server knows: code -> (present_cd, present_id, count, title).
		public static readonly Dictionary<string, (uint Cd, ulong Id, uint Count, string Title)> CampaignCodes =
			new Dictionary<string, (uint, ulong, uint, string)>(StringComparer.OrdinalIgnoreCase)
			{
				["SPRING2026"] = (6, 0, 5, "Spring campaign"),
				["GUARDIANS"] = (8, 0, 1000, "Guardians campaign"),
			};

		static void GivePresentToBox(GameServerHost host, ServerUser u, uint cd, ulong id, uint count, string title, string message)
		{
			u.Presents.Add(new UserPresent { Id = host.State.NextPresentId++, Title = title, Message = message, PresentCd = cd, PresentId = id, Count = count });
		}

		static JsonNode CampaignReceive(ApiRequest r)
		{
			ServerUser u = r.User;
			string code = r.Str("campaign_code").Trim();
			if (u.RegulationCd != 0) throw new ApiException(801, "Campaigns are not available.");
			if (!CampaignCodes.TryGetValue(code, out var gift)) throw new ApiException(802, "This campaign code is not valid.");
			if (!u.UsedCodes.Add(code.ToUpperInvariant())) throw new ApiException(803, "This campaign code has already been used.");
			GivePresentToBox(r.Host, u, gift.Cd, gift.Id, gift.Count, gift.Title, "Thank you for joining the campaign.");
			return new JsonObject { ["present_unread_count"] = u.Presents.Count(p => !p.Read), ["present_count"] = u.Presents.Count };
		}

		// invite_id: the inviting player's 8-digit invitation code; both players get a present, once.
		static JsonNode InviteRegist(ApiRequest r)
		{
			ServerUser u = r.User;
			ulong code = r.ULong("invite_id");
			if (u.RegulationCd != 0) throw new ApiException(801, "Invitations are not available.");
			ServerUser inviter = r.Host.State.Users.Values.FirstOrDefault(x => x.InvitationCode == code && x.Id != u.Id);
			if (inviter == null) throw new ApiException(804, "No player has this invite code.");
			if (!u.UsedCodes.Add("invite")) throw new ApiException(805, "You have already entered an invite code.");
			GivePresentToBox(r.Host, u, 6, 0, 5, "Invitation gift", "Invited by " + inviter.Name + ".");
			GivePresentToBox(r.Host, inviter, 6, 0, 5, "Invitation gift", u.Name + " joined with your code.");
			return new JsonObject { ["present_unread_count"] = u.Presents.Count(p => !p.Read), ["present_count"] = u.Presents.Count };
		}

		// The bonus files (data/urawaza/, fetched straight from download/): download_cd is MenuUrawaza.eKind
		// (3 Image, 4 Text, 5 Sound, 6 Movie); the client keeps a fetched file for 7 days.
		static JsonNode UrawazaList(ApiRequest r)
		{
			ServerUser u = r.User;
			string url = r.BaseUrl + "/download/common/urawaza/";
			return new JsonObject
			{
				["urawaza_list"] = new JsonArray(
					new JsonObject { ["mst_urawaza_id"] = 1, ["download_cd"] = 3, ["download_url"] = url + "secret_picture.png", ["file_name"] = "Secret picture" },
					new JsonObject { ["mst_urawaza_id"] = 2, ["download_cd"] = 4, ["download_url"] = url + "secret_note.txt", ["file_name"] = "Secret note" }),
			};
		}
	}
}
