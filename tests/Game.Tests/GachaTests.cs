// Jobs of the gacha, shop, purchases and purchase history, from the program's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class GachaTests
	{
		readonly ITestOutputHelper output;
		public GachaTests(ITestOutputHelper output) { this.output = output; }

		// Plays from the program's start to my page, then the given commands; returns what the player printed.
		string Play(GameRun run, params string[] commands)
		{
			string o = run.Play("testStartup", GameRun.StartToMyPage.Concat(commands).ToArray());
			output.WriteLine(o);
			return o;
		}

		// No exception thrown in the gacha's own code.
		static void NoGachaFault(string o)
		{
			Assert.DoesNotMatch(@"\[exception\][^\n]*\n\s+at (MenuGacha|ProductionNewCard|MenuResultOpen|Data_gacha)", o);
		}

		static int Count(GameRun run, string api) { return run.Server.Calls.Count(c => c == api); }

		// The gacha from my page's footer, on the premium summon's tab.
		static readonly string[] ToPremiumGacha =
		{
			"tap MenuGlobal.OnSummonsClicked", "wait 2",
			"tap MenuGachaList.OnClickedTab tab_1", "wait 0.5",
		};

		// After a confirmed draw: the long press on the ore, then the fade's end starts the show.
		static readonly string[] LongPress =
		{
			"tap MenuGachaList.OnOrePressed", "tap MenuGachaList.OnLongpressFinished", "tap MenuGachaList.OnFadeFinished",
		};

		[Fact]
		public void Gacha_ListConfirmAndDrawOne_ShowsTheNewCardThenItsDetail()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			int cards = u.Cards.Count;
			string o = Play(run, ToPremiumGacha.Concat(new[]
			{
				"tap MenuGachaList.OnPremiumGachaClicked", "wait 1", "screen",
				"tap MenuGachaConfirmation.OnGachaEcexClicked", "wait 1.5",
			}).Concat(LongPress).Concat(new[]
			{
				"wait 2", "screen",
				"tap ProductionNewCard.OnScreenClicked", "wait 0.5",
				"tap ProductionNewCard.OnScreenClicked", "wait 2", "screen",
			}).ToArray());

			// The list: both offers as tabs, the premium one's buttons.
			Assert.Contains("[scene] MenuGachaList", o);
			Assert.Contains("MenuGachaList/tab_0/label: Friend Summon", o);
			Assert.Contains("MenuGachaList/tab_1/label: Premium Summon", o);
			Assert.Contains("MenuGachaList/leftButton/labelLeftButtonSmall: 5 ore", o);
			// The confirmation: one summon for 5 of the 10 ore held.
			Assert.Contains("MenuGachaConfirmation(Clone)/labelTitle: 1 summon", o);
			Assert.Contains("MenuGachaConfirmation(Clone)/labelPossessionOre: Cacha Now Orb10", o);
			// One card drawn and paid for.
			Assert.Equal(1, Count(run, "gacha/exec"));
			Assert.Equal(5u, u.Ore);
			Assert.Equal(cards + 1, u.Cards.Count);
			string name = CardName(run, u.Cards.Last().MstCardId);
			// The new card's show, then its detail.
			Assert.Contains("ProductionNewCard(Clone)/getCardTexture/cardFramePrefab(Clone)/guardianName: " + name, o);
			Assert.Contains("[scene] MenuGuardianDetail", o);
			Assert.Contains("DetailCardFrame(Clone)/guardianName: " + name, o.Substring(o.IndexOf("[scene] MenuGuardianDetail")));
			NoGachaFault(o);
		}

		[Fact]
		public void Gacha_DrawMany_ListsEveryCardAndOpensOnesDetail()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			u.Ore = 100;
			// This run's draws give only cards of rarity 3, whose reveal has no new-card show between the rows.
			foreach (var row in run.Server.Master.Rows("mst_card").Where(r => JsonRead.U32(r, "rarity") != 3)) row["gacha"] = 0;
			int cards = u.Cards.Count;
			string o = Play(run, ToPremiumGacha.Concat(new[]
			{
				"tap MenuGachaList.OnPremiumContinuityGachaClicked", "wait 1",
				"tap MenuGachaConfirmation.OnGachaEcexClicked", "wait 1.5",
			}).Concat(LongPress).Concat(new[]
			{
				"wait 3", "touch", "wait 1", "screen",
				"tap MenuCardData.OnClicked", "wait 2", "screen",
			}).ToArray());

			Assert.Equal(1, Count(run, "gacha/exec"));
			Assert.Equal(50u, u.Ore);
			Assert.Equal(cards + 10, u.Cards.Count);
			Assert.Contains("[scene] MenuGachaResult", o);
			string result = o.Substring(o.IndexOf("[scene] MenuGachaResult"));
			// Ten cards in the result list.
			Assert.Equal(10, Regex.Matches(result.Substring(0, result.IndexOf("[tap] MenuCardData.OnClicked")), @"GachaResultOpen\(Clone\)/menulist/table/item_\d+/statusLabel:").Count);
			// A card's tap opens its detail.
			Assert.Contains("[scene] MenuGuardianDetail", result);
			NoGachaFault(o);
		}

		[Fact]
		public void Gacha_FriendSummon_DrawsWhatTheFriendPointsPay_ThenWarns()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			int cards = u.Cards.Count;
			string o = Play(run, new[]
			{
				"tap MenuGlobal.OnSummonsClicked", "wait 2", "tap MenuGachaList.OnClickedTab tab_0", "wait 0.5", "screen",
				"tap MenuGachaList.OnFriendPointGachaClicked", "wait 1", "tap MenuGachaConfirmation.OnGachaEcexClicked", "wait 1.5",
			}.Concat(LongPress).Concat(new[]
			{
				"wait 3", "touch", "wait 1", "tap MenuGlobal.OnBackClicked", "wait 2",
				"tap MenuGachaList.OnClickedTab tab_0", "wait 0.5", "tap MenuGachaList.OnFriendPointGachaClicked", "wait 1", "screen",
			}).ToArray());

			// 500 FP pay two draws of 200; the 100 left pay none, and the confirmation says so.
			Assert.Contains("FriendGachaButton/labelFriendButtonBig: 2連召喚", o);
			Assert.Contains("FriendGachaButton/labelFriendButtonSmall: 400pt(所持500pt)", o);
			Assert.Equal(1, Count(run, "gacha/exec"));
			Assert.Equal(cards + 2, u.Cards.Count);
			Assert.Equal(100u, u.Fp);
			Assert.Contains("MenuGachaConfirmation(Clone)/labelWarning: Gacha Warning Not Friend Pt", o);
		}

		[Fact]
		public void Gacha_TooFewOre_IsRefusedWithTheWayToTheShop()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			u.Ore = 3;
			string o = Play(run, ToPremiumGacha.Concat(new[]
			{
				"tap MenuGachaList.OnPremiumGachaClicked", "wait 1", "screen",
				"tap MenuGachaConfirmation.OnGachaEcexClicked", "wait 2", "screen",
			}).ToArray());

			// The confirmation warns and offers the purchase instead of the summon.
			Assert.Contains("MenuGachaConfirmation(Clone)/labelCountAndWarning: Gacha Warning Not Orb", o);
			Assert.Contains("MenuGachaConfirmation(Clone)/labelRight: Common Purchase", o);
			// Its button leads to the ore shop; nothing is drawn.
			Assert.Contains("[scene] MenuShopCharges", o);
			Assert.Equal(0, Count(run, "gacha/exec"));
			Assert.Equal(3u, u.Ore);
		}

		[Fact]
		public void Gacha_FullCardBox_OffersOnlyToClose()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			u.MaxCard = (uint)u.Cards.Count;
			string o = Play(run, ToPremiumGacha.Concat(new[]
			{
				"tap MenuGachaList.OnPremiumGachaClicked", "wait 1", "screen",
				"tap MenuGachaConfirmation.Close", "wait 1", "screen",
			}).ToArray());

			// The box is full: the confirmation says so and only closes; nothing is drawn or paid.
			Assert.Contains("MenuGachaConfirmation(Clone)/labelCountAndWarning: Gacha Warning Vacancy", o);
			Assert.Contains("MenuGachaConfirmation(Clone)/buttonCenterLabel: Common Close", o);
			Assert.DoesNotContain("MenuGachaConfirmation(Clone)/", o.Substring(o.IndexOf("[tap] MenuGachaConfirmation.Close")));
			Assert.Equal(0, Count(run, "gacha/exec"));
			Assert.Equal(10u, u.Ore);
		}

		[Fact]
		public void Shop_RecoversApAndBpAndExtendsTheBox_PaidWithOre()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			u.ApNow = 2;
			u.BpNow = 0;
			string o = Play(run, ToShop.Concat(new[]
			{
				"tap MenuShop.OnClickRecoevryAP", "wait 1", "screen", "tap PopupAlert.OnClick 1", "wait 1.5", "screen", "tap PopupAlert.OnClick 1", "wait 1",
				"tap MenuShop.OnClickRecoevryBP", "wait 1", "tap PopupAlert.OnClick 1", "wait 1.5", "screen", "tap PopupAlert.OnClick 1", "wait 1",
				"tap MenuShop.OnExtension", "wait 1", "tap PopupAlert.OnClick 1", "wait 1.5", "screen",
			}).ToArray());

			Assert.Contains("[scene] MenuShop", o);
			Assert.Contains("PopupAlert(Clone)/message: Shop Recovery Pop: AP", o);
			Assert.Contains("PopupAlert(Clone)/message: Shop Recivery Completion: AP", o);
			Assert.Contains("PopupAlert(Clone)/message: Shop Recivery Completion: BP", o);
			Assert.Contains("PopupAlert(Clone)/message: Shop Possession Extension Completion: 50 / 55", o);
			Assert.Contains("MenuShop/storage: [ffffff]3[-]/55", o);
			Assert.Equal(new[] { "user/recover", "user/recover", "user/addMaxCard" }, run.Server.Calls.Where(c => c.StartsWith("user/recover") || c == "user/addMaxCard"));
			Assert.Equal(u.ApMax, u.ApNow);
			Assert.Equal(u.BpMax, u.BpNow);
			Assert.Equal(55u, u.MaxCard);
			Assert.Equal(7u, u.Ore);
		}

		[Fact]
		public void Shop_TooLittleOre_IsRefused()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			u.Ore = 0;
			u.ApNow = 2;
			string o = Play(run, ToShop.Concat(new[]
			{
				"tap MenuShop.OnClickRecoevryAP", "wait 1", "tap PopupAlert.OnClick 1", "wait 1.5", "screen", "tap PopupAlert.OnClick 1", "wait 1",
				"tap MenuShop.OnExtension", "wait 1", "tap PopupAlert.OnClick 1", "wait 1.5", "screen",
			}).ToArray());

			// Each refusal is shown, and nothing changes.
			Assert.Equal(2, Regex.Matches(o, @"PopupAlert\(Clone\)/message: code: 301\\nNot enough ore\.").Count);
			Assert.DoesNotContain("Shop Recivery Completion", o);
			Assert.DoesNotContain("Shop Possession Extension Completion", o);
			Assert.Equal(2u, u.ApNow);
			Assert.Equal(50u, u.MaxCard);
			Assert.Equal(0u, u.Ore);
		}

		[Fact]
		public void Purchases_AgeConfirmationListUnpaidPurchaseAndLegalPages()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			string o = Play(run,
				// The footer's ore button; refusing the age confirmation goes back to my page.
				"tap MenuGlobal.OnClickedOrb", "wait 2", "screen", "tap PopupAlert.OnClick 2", "wait 2",
				// Again, accepted: the packs for sale.
				"tap MenuGlobal.OnClickedOrb", "wait 2", "tap PopupAlert.OnClick 1", "wait 1.5", "screen",
				// A purchase: the store answers unpaid.
				"tap MenuShopChargesItem.OnClick", "wait 1", "screen", "tap PopupAlert.OnClick 1", "wait 1", "screen", "tap PopupAlert.OnClick 1", "wait 1",
				// Nothing hangs: the next purchase is tried too.
				"tap MenuShopChargesItem.OnClick", "wait 1", "screen", "tap PopupAlert.OnClick 1", "wait 1", "tap PopupAlert.OnClick 1", "wait 1",
				// The legal pages.
				"tap MenuShopCharges.OnClickSettlement", "wait 1", "screen",
				"tap MenuShopCharges.OnClickBusiness", "wait 1", "screen");
			// The age confirmation, refused then accepted.
			Assert.Contains("PopupAlert(Clone)/title: Shop Charges Age Confirmation", o);
			int back = o.IndexOf("[tap] PopupAlert.OnClick");
			Assert.StartsWith("[tap] PopupAlert.OnClick\n[scene] MenuMypage", o.Substring(back).Replace("\r", ""));
			// The packs from purchase/shopList.
			Assert.Equal(2, Count(run, "purchase/shopList"));
			Assert.Contains("MenuShopCharges/menuList/table/itemObj(Clone)_000/num: 1 ore", o);
			Assert.Contains("MenuShopCharges/menuList/table/itemObj(Clone)_002/num: 12 ore", o);
			Assert.Contains("MenuShopCharges/menuList/table/itemObj(Clone)_002/price: Shop Charges Mark1,200", o);
			// Each purchase is refused by the store and said so; no ore is added and the shop answers again.
			Assert.Equal(2, Regex.Matches(o, @"purchaseFailedEvent: stand-in store: not paid").Count);
			Assert.Equal(2, Regex.Matches(o, @"PopupAlert\(Clone\)/message: Billing Purchase Failed").Count);
			Assert.Contains("PopupAlert(Clone)/title: Shop Charges Buy Miss", o);
			Assert.Equal(0, Count(run, "purchase/buy"));
			Assert.Equal(10u, u.Ore);
			Assert.False(Directory.Exists(Path.Combine(run.DataDir, "Documents", "Billing")));
			// The legal pages.
			Assert.Contains("[webview] http://203.0.113.10/web/contract/tokusyo?p=", o);
			Assert.Contains("Webview(Clone)/title: Shop Settlement Title", o);
			Assert.Contains("[webview] http://203.0.113.10/web/contract/shikin?p=", o);
			Assert.Contains("Webview(Clone)/title: Shop Business Title", o);
		}

		[Fact]
		public void Purchases_PendingReceipts_AreResentWithPurchaseBuy_OnceEach()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			// Two purchases the store took but whose reply was lost (the game was closed), kept as the game keeps
			// them: one the server never saw, one it has already turned into ore.
			u.PaidOrders.Add("GPA.0");
			string dir = Path.Combine(run.DataDir, "Documents", "Billing");
			WriteReceipt(dir, "billing", "GPA.0", "ore_pack_3");
			WriteReceipt(dir, "billing0", "GPA.1", "ore_pack_2");
			string o = Play(run,
				"tap MenuGlobal.OnClickedOrb", "wait 2", "tap PopupAlert.OnClick 1", "wait 1.5",
				"tap MenuShopChargesItem.OnClick", "wait 1", "screen", "tap PopupAlert.OnClick 1", "wait 1.5",
				// the refusal of the one already processed
				"screen", "tap PopupAlert.OnClick 1", "wait 1.5", "screen");

			// The next purchase first resends both: the new one adds its ore, the other is refused (203) and
			// dropped, and no receipt is left.
			Assert.Contains("PopupAlert(Clone)/message: Billing Resume", o);
			Assert.Equal(2, Count(run, "purchase/buy"));
			Assert.Contains("PopupAlert(Clone)/message: code: 203\\nThis purchase has already been processed.", o);
			Assert.Equal(16u, u.Ore);
			Assert.Contains("PopupAlert(Clone)/title: Shop Charges Buy Completion", o);
			Assert.Contains("MenuGlobal/orePossessionLabel: 16", o);
			Assert.False(Directory.Exists(dir));
			// The new purchase itself is not made (the store is not asked).
			Assert.DoesNotContain("Buy Item(Android)", o);
		}

		// A store purchase kept on the device, field by field as Billing saves it.
		static void WriteReceipt(string dir, string file, string orderId, string sku)
		{
			string receipt = "{\"orderId\":\"" + orderId + "\",\"packageName\":\"standin.game\",\"productId\":\"" + sku + "\",\"purchaseTime\":1,\"purchaseState\":0,\"purchaseToken\":\"t" + orderId + "\"}";
			Directory.CreateDirectory(dir);
			FileManager.WriteBinary(Path.Combine(dir, file), bw =>
			{
				bw.Write("standin.game"); bw.Write(orderId); bw.Write(sku); bw.Write(""); bw.Write("inapp");
				bw.Write(1L); bw.Write(0); bw.Write("t" + orderId); bw.Write("stand-in-signature"); bw.Write(receipt);
			});
		}

		[Fact]
		public void PurchaseHistory_ShowsTheOreHeld()
		{
			using var run = new GameRun();
			ServerUser u = run.RegisterUser(true);
			u.Ore = 42;
			string o = Play(run,
				"tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_12", "wait 2",
				"tap MenuGZ_Help.OnPurchaseInformationButtonClicked", "wait 1.5", "screen",
				"tap PopupBuyHistory.OnClickClose", "wait 1", "screen");
			// purchase/status: the ore held, all of it given free here.
			Assert.Contains("[scene] MenuGZ_Help", o);
			Assert.Equal(1, Count(run, "purchase/status"));
			Assert.Contains("PopupBuyHistory(Clone)/labels0: Pop Up Buy History Title", o);
			Assert.Contains("PopupBuyHistory(Clone)/labels1: Pop Up Buy History Free", o);
			Assert.Contains("PopupBuyHistory(Clone)/labels2: 42", o);
			Assert.Contains("PopupBuyHistory(Clone)/labels3: Pop Up Buy History Charge", o);
			Assert.Contains("PopupBuyHistory(Clone)/labels4: 0", o);
			// Closed.
			Assert.DoesNotContain("PopupBuyHistory(Clone)/", o.Substring(o.IndexOf("[tap] PopupBuyHistory.OnClickClose")));
		}

		static readonly string[] ToShop =
		{
			"tap MenuGlobal.OnMenuClicked", "wait 1", "tap MenuPopupMenu.OnButtonClicked Btn_1", "wait 2",
		};

		static string CardName(GameRun run, ulong mstCardId)
		{
			return JsonRead.Str(run.Server.Master.Row("mst_card", mstCardId), "card_name");
		}
	}
}
