// Battle jobs: the player's actions beyond the plain attack in a single-player
// quest battle: guard, chained attacks, a skill, a battle item and a treasure box.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class BattleActionTests
	{
		static string Last(string text, string label)
		{
			string line = text.Split('\n').Last(l => l.StartsWith("[label]") && l.Contains(label));
			return line.Substring(line.LastIndexOf(": ") + 2);
		}

		[Fact]
		public void Actions_GuardChainedAttacksAndASkill()
		{
			using var run = new GameRun();
			run.SavedUser(true);
			// guard pressed twice, as a hit may hold the player; a screen after each attack, as the chain banner
			// shows for a second
			var attacks = Enumerable.Range(0, 10).SelectMany(i => new[] { "tap BattleManager.OnAttackPress", "wait 0.3", "screen" }).ToArray();
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToBattle, "wait 1",
				"tap BattleManager.OnGuardPress", "wait 0.5", "tap BattleManager.OnGuardPress", "wait 0.5", "screen",
				"tap BattleManager.OnGuardRelease",
				attacks, "wait 8", "screen",
				"tap BattleCard.OnTap BattleCard(Clone)0", "wait 0.5", "screen",
				"tap ButtonLongPressCheck.OnPress BattleCard(Clone)1/btLongPress true", "wait 0.5", "screen",
				"tap ButtonLongPressCheck.OnPress BattleCard(Clone)1/btLongPress false", "screen"));
			string[] screens = output.Split("[screen]");

			// the guard takes its energy from the equipped card
			Assert.True(int.Parse(Last(screens[1], "BattleCard(Clone)0/energyGauge/label: ").Split(" / ")[0]) >= 10, screens[1]);
			// attacks tapped in their rhythm chain into combos: the chain banner counts them
			Assert.Matches(new Regex(@"BattleCutInRushNum\(Clone\)/Text: [2-9]\d* chain"), string.Concat(screens[2..12]));
			// a tap on the equipped card, once the attacks filled three skill points, casts its skill:
			// the cut-in names it and its three points are spent
			int before = int.Parse(Last(screens[12], "rushSystem/skillGauge/label: ").Split(" / ")[0]);
			Assert.True(before >= 300, screens[12]);
			Assert.Contains("[tap] BattleCard.OnTap", output);
			Assert.Contains("SkillCutIn(Clone)/skillname: Flame Slash", screens[13]);
			Assert.Equal(before - 300, int.Parse(Last(screens[13], "rushSystem/skillGauge/label: ").Split(" / ")[0]));
			// a long press on a card opens the skill window with its skill; letting go closes it
			Assert.Contains("Battle/skillWindow/skillNameLabel: Tidal Guard", screens[14]);
			Assert.Contains("Battle/skillWindow/skillDescLabel: Tidal Guard hits the enemy.", screens[14]);
			Assert.DoesNotContain("skillWindow/", screens[15]);
			Assert.DoesNotContain("[exception]", output);
		}

		[Fact]
		public void Items_UsedInBattleGoWithTheResultAndATreasureBoxIsCounted()
		{
			using var run = new GameRun();
			ServerUser user = run.SavedUser(true);
			// the quest's enemies fall at one blow, and its small ones carry a treasure box
			var step = run.Server.Master.Row("mst_quest_step", 1001);
			var slime = run.Server.Master.Row("mst_enemy", JsonRead.U64(step, "zako_enemy_team_class_id"));
			slime["hp"] = 1;
			slime["drop_rarity_cd"] = 1;
			run.Server.Master.Row("mst_enemy", JsonRead.U64(step, "boss_enemy_team_class_id"))["hp"] = 1;
			uint tonics = user.Items[202], wood = user.Materials[1];
			int dolls = user.Cards.Count(c => c.MstCardId == 120);
			string output = run.Play("testStartup", GameRun.Cmds(GameRun.StartToSortie,
				"tap MenuSortie.OnItemSelect", "wait 2", "tap MenuItemData.OnClicked", "wait 1", "tap MenuGlobal.OnBackClicked", "wait 2",
				"tap MenuSortie.OnSortieClicked", "wait 8",
				"tap BattleManager.OnItemPress", "wait 0.3", "tap BattleItem.OnClicked item_0", "wait 0.3", "screen",
				"tap BattleItem.OnClicked item_0", "wait 0.5", "tap BattleManager.OnItemPress", "wait 0.3", "screen",
				"tap BattleManager.OnItemPress", "tap BattleManager.OnAutoPress", "wait 6", "screen",
				"wait 24"));
			string[] screens = output.Split("[screen]");

			// the first tap on the item shows what it is, the second uses it: one of the three is gone
			Assert.Contains("Battle/itemList/descText: Power Tonic", screens[1]);
			Assert.Contains("Battle/itemList/item_0/itemNum: Item Count Sign3", screens[1]);
			Assert.Contains("Battle/itemList/item_0/itemNum: Item Count Sign2", screens[2]);
			// the boxes the slimes dropped are opened at the wave's end and counted
			Assert.True(int.Parse(Last(screens[3], "Battle/treasureLabel: ")) >= 1, screens[3]);
			// the used item goes with quest/result, and the server takes it from the stock
			Assert.Contains("Battle: won, sending quest/result", output);
			Assert.Contains("quest/result", run.Server.Calls);
			Assert.Equal(tonics - 1, user.Items[202]);
			// each slime's box gives the slime's card, a Training Doll; each of the five enemies defeated its Wood
			Assert.Equal(dolls + 4, user.Cards.Count(c => c.MstCardId == 120));
			Assert.Equal(wood + 5, user.Materials[1]);
			Assert.DoesNotContain("[exception]", output);
		}
	}
}
