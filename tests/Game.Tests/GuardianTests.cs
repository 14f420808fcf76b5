// Guardian jobs: deck edit, list and detail, reinforce, evolve, sell, jewels, pictorial book,
// each from the program's start through my page's Guardian footer.
using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Game.Tests
{
	public class GuardianTests
	{
		// From my page to the Guardian menu (the footer's Guardian button).
		static readonly string[] ToGuardianMenu = { "tap MenuGlobal.OnGuardianClicked", "wait 1" };

		// The list's sort by card number, from its sort and filter popup.
		static readonly string[] SortByNumber = {
			"tap MenuGuardianListReturn.OnSortFilterClicked", "wait 1",
			"tap MenuGuardianSortFilter.OnSortButtonClicked Sort_9",
			"tap MenuGuardianSortFilter.OnLogicStart", "wait 1" };

		static string[] Commands(params object[] more)
		{
			return GameRun.Cmds(GameRun.StartToMyPage, ToGuardianMenu, GameRun.Cmds(more), "quit");
		}

		// A registered user past the tutorial who owns several cards (the three starters in deck 1) and jewels.
		static ServerUser Owner(GameRun run)
		{
			ServerUser u = run.RegisterUser(true);
			ServerState s = run.Server.State;
			s.AddCard(u, 104, 5);
			s.AddCard(u, 120);
			s.AddCard(u, 120);
			s.AddItem(u, 301, 2);   // two Limit Crystals
			// a Ruby free, a Garnet worn by Ash (101)
			u.Jewels.Add(new UserJewel { Id = s.NextJewelId++, MstJewelId = 1 });
			var garnet = new UserJewel { Id = s.NextJewelId++, MstJewelId = 2 };
			u.Jewels.Add(garnet);
			u.Cards.First(c => c.MstCardId == 101).JewelId = garnet.Id;
			return u;
		}

		[Fact]
		public void ListSortsOpensADetailAndTogglesFavourite()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnListReturnClicked", "wait 2",
				SortByNumber, "screen",
				"tap MenuCardData.OnClicked 00/Card_3", "wait 2", "screen",
				"tap MenuGuardianDetailScene.OnFavoriteClicked", "wait 1", "screen",
				"tap MenuGuardianDetailScene.OnFavoriteClicked", "wait 1", "screen"));
			Assert.Contains("[scene] MenuGuardianListReturn", o);
			Assert.Contains("menuCardListObj/wrap/00/Card_0/statusLabel: Common Number Title101", o);
			Assert.Contains("menuCardListObj/wrap/00/Card_3/statusLabel: Common Number Title104", o);
			Assert.Contains("i\tsortType\t9", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.txt")));
			Assert.Contains("[scene] MenuGuardianDetail", o);
			Assert.Contains("DetailCardFrame(Clone)/guardianName: Sena the Healer", o);
			Assert.Contains("0_StatusGroup(Clone)/LvBG/Lv: 5", o);
			Assert.Contains("1_SkillGroup(Clone)/skillName: Holy Light", o);
			Assert.Contains("2_JewelGroup(Clone)/jewelName: ", o);   // she wears none
			int on = o.IndexOf("[tap] MenuGuardianDetailScene.OnFavoriteClicked"), off = o.LastIndexOf("[tap] MenuGuardianDetailScene.OnFavoriteClicked");
			Assert.Contains("favoriteLabel: Guardian Favorite Lock", o.Substring(on, off - on));
			Assert.Contains("favoriteLabel: Guardian Favorite Unlock", o.Substring(off));
			Assert.Equal(2, run.Server.Calls.Count(c => c == "card/updateFavorite"));
			Assert.False(u.Cards.Single(c => c.MstCardId == 104).Favorite);
		}

		// The sort chosen before is kept (PlayerPrefs) for the next start of the game.
		[Fact]
		public void ListKeepsTheSortForTheNextStart()
		{
			using var run = new GameRun();
			Owner(run);
			run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnListReturnClicked", "wait 2",
				"tap MenuGuardianListReturn.OnSortFilterClicked", "wait 1",
				"tap MenuGuardianSortFilter.OnSortButtonClicked Sort_5",
				"tap MenuGuardianSortFilter.OnLogicStart", "wait 1"));
			string o = run.Play("testStartup", Commands("tap MenuGuardianMenuList.OnListReturnClicked", "wait 2", "screen"));
			// sorted by level: Sena (level 5) first
			Assert.Contains("menuCardListObj/wrap/00/Card_0/statusLabel: Common Lv5", o);
		}

		// Sell: a deck card is refused, a favourite one is refused with a message, two dolls are picked
		// (the mana they give is shown), then card/sell.
		[Fact]
		public void SellRefusesDeckAndFavouriteCardsAndSellsThePickedOnes()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			u.Cards.Single(c => c.MstCardId == 104).Favorite = true;
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnListReturnClicked", "wait 2",
				"tap MenuGuardianListReturn.OnRightButtonClicked", "wait 2",
				// sorted by card id: 101 102 103 104 120 / 120
				"tap SubWindowParamGroup.OnLeftButtonClicked", "wait 1",
				"tap MenuGuardianSortFilter.OnSortButtonClicked Sort_9",
				"tap MenuGuardianSortFilter.OnLogicStart", "wait 1",
				"tap MenuCardData.OnClicked 00/Card_0",
				"tap MenuCardData.OnClicked 00/Card_3", "wait 1", "screen",
				"tap PopupAlert.OnClick 1",
				"tap MenuCardData.OnClicked 00/Card_4",
				"tap MenuCardData.OnClicked 01/Card_0", "wait 1", "screen",
				"tap SubWindowParamGroup.OnRightButtonClicked", "wait 1", "screen",
				"tap RarityWarningPopup.OnOkClicked", "wait 2", "screen"));
			int picked = o.IndexOf("[tap] PopupAlert.OnClick"), sold = o.IndexOf("[tap] RarityWarningPopup.OnOkClicked");
			Assert.Contains("PopupAlert(Clone)/message: Guardian Favorite Message", o.Substring(0, picked));
			Assert.Contains("ParamGroup(Clone)/selectionCountLabel: 2/10", o.Substring(picked, sold - picked));
			Assert.Contains("ParamGroup(Clone)/necessaryManaLabel: 100", o.Substring(picked, sold - picked));
			Assert.Contains("RarityWarningPopup(Clone)/message: Guardian Return Check: 100", o);
			Assert.Contains("card/sell", run.Server.Calls);
			Assert.Equal(5100u, u.Mana);
			Assert.Equal(new ulong[] { 101, 102, 103, 104 }, u.Cards.Select(c => c.MstCardId).OrderBy(x => x));
			Assert.Contains("ParamGroup(Clone)/possessionManaLabel: [ffffff]5,100[-]", o.Substring(sold));
		}

		// Jewels on Mira's detail: the free Ruby goes on at once; Ash's Garnet moves over after the
		// popup that names both guardians; the Garnet tapped again comes off after a confirmation.
		[Fact]
		public void JewelsEquipMoveAndComeOff()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnJewelClicked", "wait 2",
				SortByNumber,
				"tap MenuCardData.OnClicked 00/Card_1", "wait 2", "screen",
				"tap GuardianJewelEquipList.OnClicked 000", "wait 1", "screen",
				"tap GuardianJewelEquipList.OnClicked 001", "wait 1", "screen",
				"tap JewelEquipPopup.OnOkClicked", "wait 1", "screen",
				"tap GuardianJewelEquipList.OnClicked 001", "wait 1", "screen",
				"tap PopupAlert.OnClick 1", "wait 1"));
			Assert.Contains("DetailCardFrame(Clone)/guardianName: Mira the Guardian", o);
			Assert.Contains("jewelList/wrap/000/jewelName: Ruby of Life", o);
			Assert.Contains("jewelList/wrap/001/jewelName: Garnet of Might", o);
			string[] steps = o.Split("[tap] ");
			Assert.Contains("2_JewelGroup(Clone)/jewelName: Ruby of Life", steps.First(x => x.StartsWith("GuardianJewelEquipList.OnClicked")));
			Assert.Contains("JewelEquipPopup(Clone)/description: Guardian Jewel Equip Change Check: Ash the Swordsman / Garnet of Might / Mira the Guardian", o);
			Assert.Contains("2_JewelGroup(Clone)/jewelName: Garnet of Might", steps.First(x => x.StartsWith("JewelEquipPopup.OnOkClicked")));
			Assert.Contains("PopupAlert(Clone)/message: Guardian Jewel Equip Remove", o);
			Assert.Equal(3, run.Server.Calls.Count(c => c == "card/equipJewel"));
			Assert.All(u.Cards, c => Assert.Equal(0ul, c.JewelId));
		}

		// Reinforce Ash with Nia (rarity 4) and another Ash at level 2: the cost and the coming level are shown,
		// the rare material asks first, then composite/levelUp (the tap skips the effect) gives the exp shown
		// (the level counts, the same element x1.2) and the second Ash breaks the limit; then the Limit
		// Crystals break Ash's limit again (card/limitBreakItem).
		[Fact]
		public void ReinforceThenLimitBreak()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			run.Server.State.AddCard(u, 107);
			run.Server.State.AddCard(u, 101, 2);
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnReinforcementClicked", "wait 2",
				SortByNumber,
				"tap MenuCardData.OnClicked 00/Card_0", "wait 2",
				// the materials (the base left out): 101 102 103 104 107 / 120 120
				"tap SubWindowMaterialData.OnListclicked", "wait 2",
				"tap MenuCardData.OnClicked 00/Card_0",
				"tap MenuCardData.OnClicked 00/Card_4", "wait 1", "screen",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 2",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 1", "screen",
				"tap RarityWarningPopup.OnOkClicked", "wait 1", "touch", "wait 2", "screen",
				"tap SubWindowMaterialData.OnClickTabItem", "wait 1",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 1", "touch", "wait 2", "screen"));
			string[] steps = o.Split("[tap] ");
			string chosen = o.Substring(0, o.IndexOf("[tap] RarityWarningPopup.OnOkClicked"));
			Assert.Contains("ReinforceGroup(Clone)/necessaryManaLabel: 200", chosen);
			Assert.Contains("ReinforceGroup(Clone)/tsLv/LvAfter: 7", chosen);
			Assert.Contains("ReinforceGroup(Clone)/tsGetExp/EXP: 880", chosen);
			Assert.Contains("RarityWarningPopup(Clone)/message: Guardian Power Up Rarity Check", o);
			string result = steps.First(x => x.StartsWith("RarityWarningPopup.OnOkClicked"));
			Assert.Contains("ReinforceGroup(Clone)/tsLv/LvBefore: 7", result);
			Assert.Contains("LvBG/MaxLv: /35", result);
			Assert.Contains("ReinforceGroup(Clone)/possessionManaLabel: [ffffff]4,800[-]", result);
			UserCard ash = u.Cards.Single(c => c.MstCardId == 101);
			Assert.Equal(7u, ash.Lv);
			Assert.Equal(880u, ash.Exp);
			Assert.DoesNotContain(u.Cards, c => c.MstCardId == 107);
			Assert.Equal(new[] { "composite/levelUp", "card/limitBreakItem" }, run.Server.Calls.Where(c => c.StartsWith("composite/") || c.StartsWith("card/")));
			Assert.Equal(2u, ash.LimitBreakCount);
			Assert.Equal(0u, u.Items[301]);
			Assert.Contains("materialData/possessionItem: 0Common Num", steps.Last());
		}

		// Two dolls chosen as Ash's materials stay through a Limit Crystal break; one is then marked
		// favourite from its own detail (a long press), and the reinforcement uses the other one alone.
		[Fact]
		public void ReinforceAfterLimitBreakLeavesOutAMaterialMadeFavourite()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnReinforcementClicked", "wait 2",
				SortByNumber,
				"tap MenuCardData.OnClicked 00/Card_0", "wait 2",
				// the materials: 102 103 104 120 120
				"tap SubWindowMaterialData.OnListclicked", "wait 2",
				"tap MenuCardData.OnClicked 00/Card_3",
				"tap MenuCardData.OnClicked 00/Card_4", "wait 1",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 2",
				"tap SubWindowMaterialData.OnClickTabItem", "wait 1",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 1", "touch", "wait 2",
				"tap MenuCardData.OnPressCard grid/Card_1", "wait 2",
				"tap MenuGuardianDetailScene.OnFavoriteClicked", "wait 1",
				"tap MenuGlobal.OnBackClicked", "wait 2",
				"tap SubWindowMaterialData.OnClickTabMtrl", "wait 1",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 1", "touch", "wait 2", "screen"));
			Assert.Contains("[scene] MenuGuardianDetail", o.Substring(o.IndexOf("[tap] MenuCardData.OnPressCard")));
			Assert.Equal(new[] { "card/limitBreakItem", "card/updateFavorite", "composite/levelUp" }, run.Server.Calls.Where(c => c.StartsWith("composite/") || c.StartsWith("card/")));
			UserCard kept = Assert.Single(u.Cards, c => c.MstCardId == 120);
			Assert.True(kept.Favorite);
		}

		// Luna at level 60, the level table's last row, whose limit can still be broken, is a base:
		// her materials are listed, and with a doll chosen she stays at 60.
		[Fact]
		public void ReinforceABaseAtTheLevelTablesLastRow()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			run.Server.State.AddCard(u, 109, 60);
			run.Server.State.AddCard(u, 120);
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnReinforcementClicked", "wait 2",
				SortByNumber,
				"tap MenuCardData.OnClicked 00/Card_3", "wait 2",
				// the materials: 101 102 103 120
				"tap SubWindowMaterialData.OnListclicked", "wait 2",
				"tap MenuCardData.OnClicked 00/Card_3", "wait 1", "screen"));
			Assert.DoesNotContain("[exception]", o);
			Assert.Contains("MenuGuardianReinforcementMaterialList/frontPanel/ReinforceGroup(Clone)/tsLv/LvAfter: 60", o);
		}

		// Evolve Ash (at his level cap) with a doll: the cost is shown, composite/evolution, the effect
		// (two taps), then the new card, Ash the Blade Master.
		[Fact]
		public void EvolveAshIntoTheBladeMaster()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			UserCard ash = u.Cards.First(c => c.MstCardId == 101);
			ash.Lv = 30;
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnEvolutionButton", "wait 2",
				SortByNumber,
				"tap MenuCardData.OnClicked 00/Card_0", "wait 2", "screen",
				"tap SubParamReinforceGroup.OnRightButtonClicked", "wait 2", "screen",
				"tap EvolutionProduction.OnScreenTap", "wait 1",
				"tap EvolutionProduction.OnScreenTap", "wait 2", "screen"));
			string check = o.Substring(0, o.IndexOf("[tap] SubParamReinforceGroup.OnRightButtonClicked"));
			Assert.Contains("SubWindowGroup(Clone)/cardName: Ash the Swordsman", check);
			Assert.Contains("DetailCardFrame(Clone)/guardianName: Ash the Blade Master", check);
			Assert.Contains("ReinforceGroup(Clone)/necessaryManaLabel: 4,500", check);
			Assert.Contains("evoProduction/afterCardTexture/DetailCardFrame(Clone)/guardianName: Ash the Blade Master", o);
			Assert.Contains("[scene] MenuGuardianDetail", o.Substring(o.IndexOf("Evolution Finish")));
			Assert.Contains("MenuGuardianDetailEvolutionResult/guardianDetail/detailUpper/DetailCardGroup(Clone)/_cardButton/DetailCardFrame(Clone)/guardianName: Ash the Blade Master", o);
			Assert.Contains("composite/evolution", run.Server.Calls);
			Assert.Equal(111ul, ash.MstCardId);
			Assert.Single(u.Cards, c => c.MstCardId == 120);
			Assert.Equal(500u, u.Mana);
		}

		// Deck edit within a cost limit of 15: Lio (cost 5) comes out of deck 1, Sena (cost 6) is refused
		// (5 left), a doll (cost 4) goes in, and the deck is saved with deck/update.
		[Fact]
		public void DeckEditKeepsWithinTheCostLimitAndSaves()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			u.MaxCost = 15;
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnOrganizationClicked", "wait 2",
				"tap MenuGuardianOrganization.OnOrganiationClicked", "wait 2",
				// the list sorted by card id: 101 102 103 104 120 / 120
				SortByNumber, "screen",
				"tap MenuCardData.OnClicked tsCardParent/Card_3", "wait 1",
				"tap MenuCardData.OnClicked 00/Card_3", "wait 1", "screen",
				"tap MenuCardData.OnClicked 00/Card_4", "wait 1", "screen",
				"tap MenuGuardianListReturn.OnRightButtonClicked", "wait 2", "screen",
				// the leader's support slot: the doll left out of the deck supports Ash (the same weapon)
				"tap MenuGuardianOrganization.OnSubClicked Sub_0", "wait 2", "screen"));
			string[] steps = o.Split("[tap] ");
			Assert.Contains("organizationGroup/sumCostLabel: [ffffff]15[-] / 15", steps.First(x => x.StartsWith("MenuGuardianSortFilter.OnLogicStart")));
			Assert.Contains("organizationGroup/sumCostLabel: [ffffff]10[-] / 15", steps[steps.Length - 4]);
			Assert.Contains("organizationGroup/sumCostLabel: [ffffff]14[-] / 15", steps[steps.Length - 3]);
			Assert.Contains("deck/update", run.Server.Calls);
			ulong doll = u.Cards.First(c => c.MstCardId == 120).Id;
			Assert.Equal(new[] { u.Cards[0].Id, u.Cards[1].Id, doll }, u.Deck(1).CardIds);
			// back on the deck list, deck 1 shows the saved cost
			Assert.Contains("deckSelect/grid/Deck(Clone)_000_000/sumCostLabel: [ffffff]14[-] / 15", steps[steps.Length - 2]);
			Assert.Contains("[scene] MenuGuardianSubConfirmation", steps.Last());
			Assert.Contains("MenuGlobal/subNo: Leader  sub1/5", steps.Last());
		}

		// A card without its materials can't evolve: with both dolls marked favourite, Ash's evolution
		// finds no material, so no cost is asked and the slot stays empty.
		[Fact]
		public void EvolveFindsNoMaterialAmongFavourites()
		{
			using var run = new GameRun();
			ServerUser u = Owner(run);
			u.Cards.First(c => c.MstCardId == 101).Lv = 30;
			foreach (UserCard doll in u.Cards.Where(c => c.MstCardId == 120)) doll.Favorite = true;
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnEvolutionButton", "wait 2",
				SortByNumber,
				"tap MenuCardData.OnClicked 00/Card_0", "wait 2", "screen"));
			Assert.Contains("SubWindowGroup(Clone)/cardName: Ash the Swordsman", o);
			Assert.Contains("ReinforceGroup(Clone)/necessaryManaLabel: 0", o);
			Assert.DoesNotContain("materialData/scrollView/grid/Card_0/statusLabel: Common Lv1", o);
		}

		[Fact]
		public void PictorialBookShowsOwnedCardsAndOpensADetail()
		{
			using var run = new GameRun();
			Owner(run);
			string o = run.Play("testStartup", Commands(
				"tap MenuGuardianMenuList.OnPictorialBookClicked", "wait 2", "screen",
				// the first card of the book (sorted by element) is one the user has never had: no detail
				"tap MenuCardData.OnClicked 00/Card_0", "wait 1", "screen",
				"tap MenuCardData.OnClicked 00/Card_1", "wait 2", "screen"));
			Assert.Contains("[scene] MenuGuardianPictorialBook", o);
			Assert.Contains("book/cardList", run.Server.Calls);
			// seen 5 of the master's 11 book cards (the three starters, Sena and the doll)
			Assert.Contains("gardianCount: 5/11", o);
			int unseen = o.IndexOf("[tap] MenuCardData.OnClicked"), seen = o.LastIndexOf("[tap] MenuCardData.OnClicked");
			Assert.DoesNotContain("[scene] MenuGuardianDetail", o.Substring(unseen, seen - unseen));
			Assert.Contains("[scene] MenuGuardianDetail", o.Substring(seen));
			Assert.Contains("DetailCardFrame(Clone)/guardianName: Ash the Swordsman", o);
		}
	}
}
