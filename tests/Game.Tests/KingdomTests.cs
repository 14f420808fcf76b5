// Jobs of the kingdom (factories, reconstruction, item and jewel creation, material collection,
// warehouse), from the program's start with the player's input commands.
using System;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds a new GameRun, sets up the server-side user directly, plays input commands
	/// from testStartup, and then checks the printed screen text, the list of server calls, and the
	/// user fields the server changed.
	/// </summary>
	public class KingdomTests
	{
		// A registered user past the tutorial; the kingdom opens once the first stage (101: quests
		// 1001-1004, one step each) is cleared.
		static ServerUser Player(GameRun run, bool firstStageCleared = true)
		{
			// The tests below count from this user's stock: 5000 zill, 3 Healing Potions and 5
			// Herbs as the item test notes, and Wood x5 as the warehouse test shows.
			ServerUser u = run.RegisterUser(true);
			if (firstStageCleared)
			{
				// The steps are added before any Play, so the kingdom buttons are already on when
				// the game reads the user; with false they stay off, which KingdomButtons checks.
				foreach (ulong step in new ulong[] { 1001, 1002, 1003, 1004 }) u.ClearedSteps.Add(step);
			}
			return u;
		}

		// From the program's start to my page, then into the kingdom with my page's button.
		static string[] ToKingdom(params string[] more)
		{
			// The kingdom is entered through my page's kingdomObj button with a 2 s wait for the
			// scene; the given commands follow, so each of them starts on the kingdom top.
			return GameRun.StartToMyPage.Concat(new[] { "tap MenuMypage.OnKingdomClicked kingdomObj", "wait 2" }).Concat(more).ToArray();
		}

		/// <summary>
		/// Single throws when no factory or more than one has that code, so the test fails instead
		/// of reading the wrong factory.
		/// </summary>
		static UserFactory Factory(ServerUser u, uint cd) { return u.Factories.Single(f => f.FactoryCd == cd); }

		/// <summary>
		/// TryGetValue leaves n at 0 when the id is missing, so an item or material the user has
		/// none of counts as 0 instead of throwing.
		/// </summary>
		static uint Count(System.Collections.Generic.Dictionary<ulong, uint> owned, ulong id)
		{
			uint n;
			owned.TryGetValue(id, out n);
			return n;
		}

		[Fact]
		public void KingdomTop_FromTheMenu_ShowsTheFactoriesAndTheNpc()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			Factory(u, 3).StatusCd = 1;                       // the farm is being rebuilt for an hour
			Factory(u, 3).BuildCompDate = DateTime.Now.AddHours(1);

			// This route goes through the global menu's Btn_2 rather than my page's kingdom
			// button, so across the tests both ways in are played.
			string o = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				"tap MenuGlobal.OnMenuClicked", "wait 1",
				"tap MenuPopupMenu.OnButtonClicked Btn_2", "wait 3",
				"screen" }).ToArray());

			// The trailing newline stops MenuKingdomCommon, whose name also starts with
			// MenuKingdom, from satisfying this check.
			Assert.Contains("[scene] MenuKingdom\n", o);
			Assert.Contains("[scene] MenuKingdomCommon", o);
			Assert.Contains("npcCharacter/npcMessageLabel: Welcome to the kingdom!", o);
			Assert.Contains("factories/compounding/factoryName: Workshop Common Lv1", o);
			Assert.Contains("factories/river/factoryName: Kingdom Reconstruction River Common Lv1", o);
			// a factory being rebuilt shows its remaining time half of the time, its name the other half
			Assert.Matches(@"factories/farm/(factoryName: Kingdom Reconstruction farm Common Lv1|time: 00:5\d:\d\d)", o);
			Assert.Contains("kingdom/index", run.Server.Calls);
			// No build is due in this setup, so the completion call must not be sent.
			Assert.DoesNotContain("kingdom/buildComplete", run.Server.Calls);
		}

		[Fact]
		public void KingdomButtons_StayOffUntilTheFirstStageIsCleared()
		{
			using var run = new GameRun();
			Player(run, firstStageCleared: false);

			string o = run.Play("testStartup", GameRun.StartToMyPage.Concat(new[] {
				"tap MenuMypage.OnKingdomClicked kingdomObj", "wait 2",
				"tap MenuGlobal.OnMenuClicked", "wait 1",
				"tap MenuPopupMenu.OnButtonClicked Btn_2", "wait 2" }).ToArray());

			// Both ways in are logged as refused taps, and neither the scene nor the index call
			// follows.
			Assert.Contains("[tap] MenuPopupMenu.OnButtonClicked: Btn_2 is disabled", o);
			Assert.Contains("[tap] MenuMypage.OnKingdomClicked: kingdomObj is hidden", o);
			Assert.DoesNotContain("[scene] MenuKingdom", o);
			Assert.DoesNotContain("kingdom/index", run.Server.Calls);
		}

		[Fact]
		public void KingdomScreens_GoBackToTheTopAndThenToMyPage()
		{
			using var run = new GameRun();
			Player(run);

			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnKingdomReconstructionClicked", "wait 2",
				"tap MenuGlobal.OnBackClicked", "wait 2", "screen",
				"tap MenuGlobal.OnBackClicked", "wait 2", "screen"));

			// back on the top, the shared part is kept and the NPC greets again
			string top = o.Substring(o.IndexOf("[screen]"), o.LastIndexOf("[screen]") - o.IndexOf("[screen]"));
			Assert.Contains("npcCharacter/npcMessageLabel: Welcome to the kingdom!", top);
			Assert.Contains("factories/compounding/factoryName: Workshop Common Lv1", top);
			// leaving the kingdom takes it all away
			string home = o.Substring(o.LastIndexOf("[screen]"));
			Assert.DoesNotContain("MenuKingdomCommon/", home);
			Assert.Contains("MenuMypage/MenuMypage/", home);
			// Exactly one index call: returning from reconstruction to the top does not fetch the
			// kingdom again.
			Assert.Single(run.Server.Calls, c => c == "kingdom/index");
		}

		[Fact]
		public void FinishedBuild_IsCompletedAndAnnounced()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			Factory(u, 1).StatusCd = 1;                       // the workshop's rebuilding is done
			// A completion date one minute in the past makes both builds due as soon as the
			// kingdom opens.
			Factory(u, 1).BuildCompDate = DateTime.Now.AddMinutes(-1);
			Factory(u, 6).StatusCd = 1;                       // and the river's
			Factory(u, 6).BuildCompDate = DateTime.Now.AddMinutes(-1);

			string o = run.Play("testStartup", ToKingdom(
				"wait 1", "screen",
				"tap MenuBuildCompletePopup.OnCloseButtonClicked", "wait 1", "screen"));

			Assert.Contains("kingdom/buildComplete", run.Server.Calls);
			Assert.Contains("MenuBuildCompletePopup(Clone)/labelText: Kingdom Reconstruction Comp: Workshop Common Lv2 / 1 / 2", o);
			// The doubled backslashes match a literal backslash and n in the printed label, not a
			// line break.
			Assert.Contains("\\n\\nKingdom Reconstruction Comp Compounding\\nKingdom Reconstruction Comp Material", o);   // the workshop's line, then the material sites' one
			Assert.Contains("factories/compounding/factoryName: Workshop Common Lv2", o);
			// once the notice is closed, the NPC tells of it
			Assert.Contains("npcCharacter/npcMessageLabel: The b", o.Substring(o.LastIndexOf("[screen]")));
			// The server raised the workshop from level 1 to 2 and set its status back to 0.
			Assert.Equal(2u, Factory(u, 1).Lv);
			Assert.Equal(0u, Factory(u, 1).StatusCd);
		}

		[Fact]
		public void Reconstruction_LevelsUpAFactory()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);

			// The second level-up tap follows the first with no wait, while the popup is still
			// closing.
			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnKingdomReconstructionClicked", "wait 2",
				"tap MenuKingdomReconstruction.OnReconstructionButtonClicked farm", "wait 1", "screen",
				"tap MenuReconstructionPopup.OnLevelUpButtonClicked buttonLevelup",
				"tap MenuReconstructionPopup.OnLevelUpButtonClicked buttonLevelup", "wait 2"));

			Assert.Contains("[scene] MenuKingdomReconstruction", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/labelTitle: Kingdom Reconstruction farm", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/labelCostZill: 1000", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/costMaterial0/labelMaterialName: Wood", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/costMaterial1/labelMaterialName: Stone", o);
			Assert.Single(run.Server.Calls, "kingdom/levelupFactory");   // a second tap while it closes sends nothing
			Assert.Equal(1u, Factory(u, 3).StatusCd);       // being rebuilt
			// 5000 zill less the 1000 shown on the popup leaves 4000.
			Assert.Equal(4000u, u.Zill);
			// Materials 1 and 2, the popup's two cost lines, are left at 3 each.
			Assert.Equal(3u, Count(u.Materials, 1));
			Assert.Equal(3u, Count(u.Materials, 2));
		}

		[Fact]
		public void Reconstruction_IsRefusedForABusyFactoryMissingMaterialsOrAnUnclearedStage()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			Factory(u, 3).StatusCd = 1;                       // the farm is being rebuilt
			Factory(u, 3).BuildCompDate = DateTime.Now.AddHours(1);
			u.Materials[3] = 1;                               // the mine's next level (2) needs 2 iron ore
			Factory(u, 5).Lv = 2;                             // the forest's next level (3) needs stage 102 cleared

			// The farm tap is refused; the mine's popup opens but its level-up is refused; after
			// it is closed the forest's popup opens and its level-up is refused as well.
			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnKingdomReconstructionClicked", "wait 2",
				"tap MenuKingdomReconstruction.OnReconstructionButtonClicked farm", "wait 1",
				"tap MenuKingdomReconstruction.OnReconstructionButtonClicked mine", "wait 1", "screen",
				"tap MenuReconstructionPopup.OnLevelUpButtonClicked buttonLevelup",
				"tap MenuReconstructionPopup.OnReturnButtonClicked", "wait 1",
				"tap MenuKingdomReconstruction.OnReconstructionButtonClicked forest", "wait 1", "screen",
				"tap MenuReconstructionPopup.OnLevelUpButtonClicked buttonLevelup", "wait 1"));

			Assert.Contains("[tap] MenuKingdomReconstruction.OnReconstructionButtonClicked: farm is disabled", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/labelTitle: Kingdom Reconstruction Mine", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/costMaterial1/labelMaterialName: Iron Ore", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/labelTitle: Kingdom Reconstruction Forest", o);
			Assert.Contains("MenuReconstructionPopup(Clone)/labelStageId: Old ForestKingdom Reconstruction Clear", o);
			// Splitting on the refusal text gives one more piece than there are matches, so length
			// minus one counts them: 2, the mine's and the forest's.
			Assert.Equal(2, o.Split("[tap] MenuReconstructionPopup.OnLevelUpButtonClicked: buttonLevelup is disabled").Length - 1);
			Assert.DoesNotContain("kingdom/levelupFactory", run.Server.Calls);
			// The server changed nothing: factories 4 and 5 keep status 0 and their levels, and
			// zill stays at 5000.
			Assert.Equal(0u, Factory(u, 4).StatusCd);
			Assert.Equal(0u, Factory(u, 5).StatusCd);
			Assert.Equal(1u, Factory(u, 4).Lv);
			Assert.Equal(2u, Factory(u, 5).Lv);
			Assert.Equal(5000u, u.Zill);
		}

		[Fact]
		public void ItemCreation_MakesTheRecipesItems()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);                      // 3 healing potions, 5 herbs, 5000 zill

			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnItemCreateClicked", "wait 2", "screen",
				"tap MenuRecipeListItem.OnRecipeItemClicked", "wait 1",
				// two taps in a row are sent as one request for two
				"tap MenuRecipePopup.OnCreateButtonClicked buttonCreate",
				"tap MenuRecipePopup.OnCreateButtonClicked buttonCreate", "wait 2", "screen"));

			Assert.Contains("[scene] MenuItemCreate", o);
			Assert.Contains("recipeListItem(Clone)_000/itemNameLabel: Healing Potion", o);
			Assert.Contains("MenuRecipePopup(Clone)/costMaterial0/labelMaterialName: Herb", o);
			Assert.Single(run.Server.Calls, c => c == "kingdom/makeItem");
			// Two potions were made: 3 + 2 = 5 potions, 5 herbs less 2 × 2 leaves 1 of material 4,
			// and 5000 less 2 × 100 leaves 4800 zill.
			Assert.Equal(5u, Count(u.Items, 201));
			Assert.Equal(1u, Count(u.Materials, 4));
			Assert.Equal(4800u, u.Zill);
			// Only the last dump is searched, so the list shows the new count after the make.
			Assert.Contains("recipeListItem(Clone)_000/itemNumLabel: 5", o.Substring(o.LastIndexOf("[screen]")));
		}

		[Fact]
		public void JewelCreation_MakesAJewelWhileTheMaterialsLast()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			// one crystal, enough for one jewel, won in play: the Old Forest's first quest, whose Stone Golem drops
			// it (its first clear gives two Limit Crystals too)
			run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage, "tap MenuMypage.OnQuestSoloClicked", "wait 2",
				"tap MenuStageItem.OnStageClicked itemObj(Clone)_000", "wait 2", "tap MenuQuestItem.OnQuestClicked itemObj(Clone)_001", "wait 2",
				"tap MenuSupporterItem.OnFriendClicked", "wait 2", "tap MenuSortie.OnSortieClicked", "wait 8", "tap BattleManager.OnAutoPress", "wait 50"));
			Assert.Equal(1u, Count(u.Materials, 6));
			Assert.Equal(2u, Count(u.Items, 301));

			// The second create tap comes after the first has gone through, when the only crystal
			// is already spent.
			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnJewelCreateClicked", "wait 2",
				"tap MenuRecipeListItem.OnRecipeItemClicked", "wait 1",
				"tap MenuRecipePopup.OnCreateButtonClicked buttonCreate", "wait 1",
				"tap MenuRecipePopup.OnCreateButtonClicked buttonCreate", "wait 1", "screen"));

			Assert.Contains("[scene] MenuJewelCreate", o);
			Assert.Contains("MenuJewelCreate/recipeList/table/recipeListItem(Clone)_000/itemNameLabel: Ruby of Life", o);
			// The refused second tap together with a single makeItem call shows that the button
			// turns off once the materials run out.
			Assert.Contains("[tap] MenuRecipePopup.OnCreateButtonClicked: buttonCreate is disabled", o);
			Assert.Single(run.Server.Calls, c => c == "kingdom/makeItem");
			Assert.Equal(1, u.Jewels.Count(j => j.MstJewelId == 1));
			Assert.Equal(0u, Count(u.Materials, 6));
			Assert.Equal(3u, Count(u.Materials, 3));
		}

		[Fact]
		public void JewelCreation_WithAFullJewelBox_OffersTheSellScreenInstead()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			u.Materials[6] = 1;
			// Each of the 99 jewels gets a new id from NextJewelId, and together they fill the box
			// before the recipe is opened.
			for (int i = 0; i < 99; i++) u.Jewels.Add(new UserJewel { Id = run.Server.State.NextJewelId++, MstJewelId = 3 });

			// Option 1 of the error popup is taken, which leads to the jewel sell scene checked
			// below.
			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnJewelCreateClicked", "wait 2",
				"tap MenuRecipeListItem.OnRecipeItemClicked", "wait 1", "screen",
				"tap PopupAlert.OnClick 1", "wait 2"));

			Assert.Contains("PopupAlert(Clone)/message: Popup Jewel Create Error", o);
			Assert.DoesNotContain("MenuRecipePopup(Clone)", o);
			Assert.Contains("[scene] MenuWarehouseJewelSell", o);
			Assert.DoesNotContain("kingdom/makeItem", run.Server.Calls);
			// The box still holds exactly the 99 jewels, so nothing was made.
			Assert.Equal(99, u.Jewels.Count);
		}

		[Fact]
		public void MaterialCollection_GathersAndOffersTheStaminaRestore()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			u.MpNow = 2;                                      // two gatherings left

			// Each gathering waits for its result popup (7 s, then 10 s) and OK closes it; the
			// river tap then finds no stamina left.
			string o = run.Play("testStartup", ToKingdom(
				"tap MenuKingdom.OnMaterialCollectClicked", "wait 2",
				"tap MenuMaterialCorrect.OnFarmClicked buttonFarm", "wait 7", "screen",
				"tap MenuMaterialCorrectPopup.OnClickedOk", "wait 1",
				"tap MenuMaterialCorrect.OnMineClicked buttonMine", "wait 10", "screen",
				"tap MenuMaterialCorrectPopup.OnClickedOk", "wait 1",
				// no stamina left: the sites are closed and the restore by sharing is offered
				"tap MenuMaterialCorrect.OnRiverButton buttonRiver",
				"tap PopupTwitter.OnTweetClicked", "wait 1"));

			Assert.Contains("[scene] MenuMaterialCollect", o);
			Assert.Contains("MenuMaterialCorrectPopup(Clone)/labelTitle: Kingdom Reconstruction farm", o);
			Assert.Contains("MenuMaterialCorrectPopup(Clone)/correctMaterial0/labelMaterialName: Herb", o);
			Assert.Contains("MenuMaterialCorrectPopup(Clone)/labelTitle: Kingdom Reconstruction Mine", o);
			Assert.Contains("MenuMaterialCorrectPopup(Clone)/correctMaterial0/labelMaterialName: Stone", o);
			Assert.Contains("[tap] MenuMaterialCorrect.OnRiverButton: buttonRiver is disabled", o);
			Assert.Contains("[openurl] http://twitter.com/intent/tweet?text=", o);
			// The exact order and number of kingdom calls, index left out: two gatherings and one
			// restore, while the refused river tap sends nothing.
			Assert.Equal(new[] { "kingdom/receiveFactory", "kingdom/receiveFactory", "kingdom/twitterCure" },
				run.Server.Calls.Where(c => c.StartsWith("kingdom/") && c != "kingdom/index").ToArray());
			// Material 4, the Herb (5 at the start), ends at 7, so the farm gave 2; the mine
			// brought material 2 to 7.
			Assert.Equal(7u, Count(u.Materials, 4));
			Assert.Equal(7u, Count(u.Materials, 2));
			// Sharing refilled stamina to MpMax and marked the restore as used.
			Assert.Equal(u.MpMax, u.MpNow);
			Assert.True(u.TwitterCureUsed);
		}

		[Fact]
		public void Warehouse_ListsItemsMaterialsAndJewels_AndSellsAJewel()
		{
			using var run = new GameRun();
			ServerUser u = Player(run);
			// Both jewels get new ids; the Garnet's id is put on card 101, so it counts as set.
			u.Jewels.Add(new UserJewel { Id = run.Server.State.NextJewelId++, MstJewelId = 1 });
			var garnet = new UserJewel { Id = run.Server.State.NextJewelId++, MstJewelId = 2 };
			u.Jewels.Add(garnet);
			u.Cards.First(c => c.MstCardId == 101).JewelId = garnet.Id;   // set on Ash

			// Ash's Garnet is tapped on his jewel page and its removal cancelled: it stays set, and is not for sale.
			string o = run.Play("testStartup", GameRun.Cmds(GameRun.StartToMyPage,
				"tap MenuGlobal.OnGuardianClicked", "wait 1",
				"tap MenuGuardianMenuList.OnJewelClicked", "wait 2",
				"tap MenuCardData.OnClicked 00/Card_0", "wait 2", "screen",
				"tap GuardianJewelEquipList.OnClicked 001", "wait 1",
				"tap PopupAlert.OnClick 0", "wait 1",
				"tap MenuGlobal.OnHomeClicked", "wait 2",
				"tap MenuMypage.OnKingdomClicked kingdomObj", "wait 2",
				"tap MenuKingdom.OnStorageButton", "wait 2",
				"tap MenuWarehouseTop.OnClickItem", "wait 2", "screen",
				"tap MenuGlobal.OnBackClicked", "wait 2",
				"tap MenuWarehouseTop.OnClickMaterial", "wait 2", "screen",
				"tap MenuGlobal.OnBackClicked", "wait 2",
				"tap MenuWarehouseTop.OnClickJewel", "wait 2", "screen",
				"tap MenuWarehouseJewel.OnClickJewelSell", "wait 2", "screen",
				"tap MenuVariousJewelListItem.OnClickSelected orgJewelListItem(Clone)_000", "wait 1",
				"tap MenuWarehouseJewelSell.OnClickJewelSell", "wait 2",
				"tap MenuVariousJewelListItem.OnClickSelected orgJewelListItem(Clone)_000", "wait 1", "screen",
				"tap MenuWarehouseJewelSell.OnClickJewelSellConfirm", "wait 1",
				"tap PopupAlert.OnClick 1", "wait 2", "screen"));

			Assert.Contains("orgItemListItem(Clone)_000/valueItemName: Healing Potion", o);
			Assert.Contains("orgItemListItem(Clone)_000/valueHaveCount: x3", o);
			Assert.Contains("orgMaterialListItem(Clone)_000/valueMaterialName: Wood", o);
			Assert.Contains("orgMaterialListItem(Clone)_000/valueHaveCount: x5", o);
			// The Garnet appears in the warehouse list as item _001, but because it is set it is
			// missing from the sell list.
			Assert.Contains("MenuWarehouseJewel/jewelList/table/orgJewelListItem(Clone)_001/valueJewelName: Garnet of Might", o);
			Assert.Contains("[scene] MenuWarehouseJewelSell", o);
			Assert.DoesNotContain("jewelSellList/table/orgJewelListItem(Clone)_001", o);
			// One jewel is selected out of at most 10, for a total of 100 zill.
			Assert.Contains("MenuWarehouseJewelSell/valueSellCount: Menu Various List Jewel Sell Select Value: 1 / 10", o);
			Assert.Contains("MenuWarehouseJewelSell/valueSellTotal: 100", o);
			Assert.Contains("PopupAlert(Clone)/message: Pop Up Jewel Sell Success", o);
			Assert.Contains("jewel/sell", run.Server.Calls);
			// Only MstJewelId 2, the Garnet, is left, so the jewel that was sold is the one with
			// MstJewelId 1.
			Assert.Equal(new ulong[] { 2 }, u.Jewels.Select(j => j.MstJewelId).ToArray());
			// 5000 plus the 100 from the sale gives 5100, which the screen shows with a thousands
			// separator.
			Assert.Equal(5100u, u.Zill);
			Assert.Contains("MenuWarehouseJewelSell/valueHaveZill: 5,100", o);
		}
	}
}
