// The shop (drinks, outfits, matsu through billing) and the outfit library, and the rules they rest on:
// the drink packs and prices, the outfit price labels and blocker, the completion rate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game;

public class ShopTests
{
	/// <summary>
	/// Only Usual is owned in a new game: its button shows the change label, while the others show
	/// prices and blockers.
	/// </summary>
	const int Usual = 0x10100, Pajama = 0x10101, Suit = 0x10102, Jersey = 0x10103;

	/// <summary>
	/// First throws when the id is missing, so a wrong id fails the test. It returns the list's own
	/// instance, which the Assert.Same checks compare by reference.
	/// </summary>
	static ItemType Item(int id) { return GameModel.itemList.First(i => i.itemID == id); }
	/// <summary>
	/// Reads the model of the character on screen, which is Osomatsu because OpenShop and the
	/// library test start his game.
	/// </summary>
	static NeetType Oso { get { return MainSceneController.ShowingNeet.MyNeetModel.type; } }
	/// <summary>
	/// activeSelf is the object's own flag, so an object under a hidden parent still counts as on.
	/// </summary>
	static bool On(object c, string field) { return Build.Get<GameObject>(c, field).activeSelf; }
	static string Text(object c, string field) { return Build.Get<Text>(c, field).text; }
	/// <summary>
	/// Only valid while the suit shop is open; with no matching button First throws.
	/// </summary>
	static ClotheBuyButton Buy(int id) { return Object.FindObjectsOfType<ClotheBuyButton>().First(b => b.ClotheType.itemID == id); }
	/// <summary>
	/// Null when no dialog is open. Otherwise it returns the dialog's name, then every child text
	/// joined by bars, so StartsWith checks the dialog kind and EndsWith checks its last texts.
	/// </summary>
	static string Dialog() { var d = Find<DialogUI>(); return d == null ? null : d.name + " " + string.Join("|", d.GetComponentsInChildren<Text>().Select(t => t.text)); }
	/// <summary>
	/// The 0.2 second wait lets the dialog close and what it starts run before the next check.
	/// </summary>
	static void Yes() { Player.Execute("click DialogUI.OnClickedAnyButton true"); Player.Execute("wait 0.2"); }

	// A special outfit of Osomatsu's (index 7: "_c08").
	static ItemType Special()
	{
		// Both price fields are 0; the blocker test shows such an item gets no price label, a
		// "???" name and a black icon.
		var item = new ItemType(new Hashtable { { "id", "10107" }, { "key", 0 }, { "nameJP", "スペシャル②" }, { "akatsuka", 0 }, { "matsu", 0 },
			{ "iconName", "cloth_08" }, { "closeness", 0 }, { "pose_list", new List<object> { "20100" } }, { "unlock_items", null } });
		// It must be in the global item list for the shop and library to build a button for it.
		GameModel.itemList.Add(item);
		return item;
	}

	/// <summary>
	/// Level and both currencies are set before the shop opens so its first draw shows them: matsu
	/// is RealMoney and aka is VirtualMoney. Level 5 is what the suit shop needs.
	/// </summary>
	static ShopPageController OpenShop(int level = 1, int matsu = 0, int aka = 0)
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "wait 0.5");
		Game.Status.Level = level; Game.Status.RealMoney = matsu; Game.Status.VirtualMoney = aka;
		Player.Execute("click RoomsController.OnClickShopIcon");
		Player.Execute("wait 0.2");
		return Find<ShopPageController>();
	}

	[Fact]
	public void ShopShowsBothCurrenciesSellsOutfitsAndSendsMatsuToBilling()
	{
		// The count is taken relative to its value before this test, so store loads from earlier
		// tests do not matter.
		Func<int> loads = () => SdkCalls.Recorded.Count(c => c == "AndroidInAppPurchaseManager.LoadStore");
		var before = loads();
		var page = OpenShop(1, 130, 100);
		var s = Game.Status;
		// Opening the page adds exactly two store loads; the end of the test shows that reopening
		// adds none.
		Assert.Equal(before + 2, loads());
		Assert.Contains("AndroidInAppPurchaseManager.RetrieveProducDetails", SdkCalls.Recorded);
		Assert.Equal(("130", "100"), (Text(page, "shopPageMatsu"), Text(page, "shopPageAkatsuka")));

		Player.Execute("click ShopPageController.OnClickSuitShop");
		Assert.EndsWith("ロック中|レベル５で解放されるよ！", Dialog());
		Player.Execute("click DialogUI.OnClickCloseDialog");
		s.Level = 5;
		Player.Execute("click ShopPageController.OnClickSuitShop");
		// Four buttons, one for each constant, since no extra item is added in this test.
		Assert.Equal(4, Object.FindObjectsOfType<ClotheBuyButton>().Length);
		var closeness = Oso.Closeness;
		// TryBuy(false) pays in akatsuka, so the 100 held drop to 0 and matsu stays 130. The
		// outfit is put on at once.
		Buy(Pajama).TryBuy(false);
		Yes();
		Assert.Equal((1, 0, 130), (s.GetHavingItemNum(Pajama), s.VirtualMoney, s.RealMoney));
		Assert.Same(Item(Pajama), Oso.Cloth);
		// The worn outfit is also kept in the main scene's per-character map under the character's
		// name.
		Assert.Same(Oso.Cloth, Linker.Get<MainSceneController>().temporarySaveClotheType["Osomatsu"]);
		// A purchase raises closeness by 2, and the button switches to its change label.
		Assert.Equal((closeness + 2, true), (Oso.Closeness, On(Buy(Pajama), "changeClothe")));
		var bubble = Find<RoomsController>().FukidashiBox.GetComponentInChildren<FukidashiUI>();
		Assert.Equal("パジャマ最高！寝るぞ〜", string.Concat(bubble.GetComponentsInChildren<Text>().Select(t => t.text)));
		// An owned one is changed into.
		Buy(Usual).TryBuy(false); Player.Step();
		Assert.Same(Item(Usual), Oso.Cloth);
		Assert.EndsWith("服を着替えました!", Dialog());
		Player.Execute("click DialogUI.OnClickCloseDialog");
		Player.Execute("click ShopPageController.CloseShowingShop true");

		// Matsu: billing answers unpaid.
		Player.Execute("click ShopPageController.OnClickMatsuShop");
		Assert.StartsWith("BuyMatsuDialog", Dialog());
		// With PayForTests off, billing fails this request for pack 3: the failure is logged and
		// matsu stays at 130.
		Find<DialogUI>().GetComponent<ShopController>().BuyMatsu(3);
		Player.Step();
		// Logged captures the log output while the confirm runs, since the failure is reported
		// from there.
		var log = Game.Logged(Yes);
		Assert.Contains("AndroidInAppPurchaseManager.purchase com.dalrenix.pinesprt.60", SdkCalls.Recorded);
		Assert.Contains("Product Purchase Failed", log);
		Assert.Equal(130, s.RealMoney);

		Player.Execute("click ShopPageController.CloseShopPage");
		Player.Execute("wait 0.2");
		// The page object is destroyed, and flicking between rooms is allowed again.
		Assert.True(Find<ShopPageController>() == null && MainSceneController.CanFlick);
		Player.Execute("click RoomsController.OnClickShopIcon");
		Player.Execute("wait 0.2");
		// Reopening does not load the store again: the count is still only two above the start.
		Assert.Equal(before + 2, loads());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DrinkPacksCostTheirPriceAndAShortfallOpensTheBuyMatsuDialog()
	{
		var page = OpenShop();
		var s = Game.Status;
		Player.Execute("click ShopPageController.OnClickDrinkShop");
		// Each tuple is the pack number, its matsu price and the drinks it gives, e.g. pack 2
		// costs 120 and gives 5.
		foreach (var (n, price, drinks) in new[] { (1, 30, 1), (2, 120, 5), (3, 200, 10), (4, 300, 20), (5, 500, 50) })
		{
			// One matsu short of the price. The drink count is reset so each pack's gain is
			// measured from zero.
			s.RealMoney = price - 1; s.DrinkCount = 0;
			Player.Execute("click ShopController.BuyDrink " + n);
			Yes();
			// Confirming without enough matsu charges nothing and gives no drinks. The buy-matsu
			// dialog opens instead.
			Assert.Equal((0, price - 1), (s.DrinkCount, s.RealMoney));
			Assert.StartsWith("BuyMatsuDialog", Dialog());
			Player.Execute("click DialogUI.OnClickCloseDialog");
			s.RealMoney = price;
			Player.Execute("click ShopController.BuyDrink " + n);
			Assert.EndsWith("購入確認|購入しますか", Dialog());
			Yes();
			// With exactly the price, matsu drops to 0 and the page label follows.
			Assert.Equal((drinks, 0, "0"), (s.DrinkCount, s.RealMoney, Text(page, "shopPageMatsu")));
			Assert.Null(Find<DialogUI>());
		}
		Player.Execute("click ShopPageController.CloseShowingShop false");
		Assert.True(On(page, "mainButtons") && !On(page, "drinkShop"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OutfitButtonsShowTheirPriceAndABlockerUnlessEitherCurrencyIsEnough()
	{
		OpenShop(5);
		var special = Special();
		var s = Game.Status;
		// (akatsuka, matsu) held -> blocker on Pajama (100 aka), Suit (10 matsu), Jersey (300 aka / 20 matsu).
		foreach (var (aka, matsu, pajama, suit, jersey) in new[] {
			(100, 10, false, false, true), (99, 9, true, true, true), (300, 0, false, true, false), (0, 20, true, false, false) })
		{
			// The suit shop is closed and reopened after each change so its buttons are drawn with
			// the new amounts.
			s.VirtualMoney = aka; s.RealMoney = matsu;
			Player.Execute("click ShopPageController.CloseShowingShop true");
			Player.Execute("click ShopPageController.OnClickSuitShop");
			// Row 1 clears Pajama and Suit at their exact prices, but Jersey stays blocked: 100 <
			// 300 aka and 10 < 20 matsu. Rows 3 and 4 show Jersey opens when either currency alone
			// covers it.
			Assert.Equal((pajama, suit, jersey), (On(Buy(Pajama), "blocker"), On(Buy(Suit), "blocker"), On(Buy(Jersey), "blocker")));
		}
		// The labels shown: only akatsuka, only matsu, both, change (owned); none for the special.
		string[] parts = { "onlyAkatsukaPrice", "onlyMatsuPrice", "akaAndMatsuPrice", "changeClothe" };
		// Turns the four flags into a 0/1 string in parts order, e.g. "0100" means only the matsu
		// price is shown.
		string Shown(int id) { return string.Concat(parts.Select(p => On(Buy(id), p) ? "1" : "0")); }
		Assert.Equal(new[] { "1000", "0100", "0010", "0001", "0000" }, new[] { Pajama, Suit, Jersey, Usual, special.itemID }.Select(Shown));
		Assert.Equal(new[] { "100", "10", "300", "20", "パジャマ" }, new[] { (Pajama, "onlyAkatsukaLabel"), (Suit, "onlyMatsuLabel"),
			(Jersey, "akaAnadMatsuLabelforAkatsuka"), (Jersey, "akaAnadMatsuLabelforMatsu"), (Pajama, "clotheName") }.Select(x => Text(Buy(x.Item1), x.Item2)));
		var b = Buy(special.itemID);
		// The special gets no blocker although it has no price. Usual, which is owned, has none
		// either.
		Assert.Equal(("???", Color.black, false, false), (Text(b, "clotheName"), Build.Get<Image>(b, "clotheIcon").color, On(b, "blocker"), On(Buy(Usual), "blocker")));
		b.ShowUpdateDialog(); Player.Step();
		Assert.EndsWith("ロック中|近日アップデート公開予定!!", Dialog());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OutfitsNeedTheCurrencyChosenAndChargeOnlyIt()
	{
		var page = OpenShop(5);
		var s = Game.Status;
		Player.Execute("click ShopPageController.OnClickSuitShop");
		// With nothing held, paying akatsuka only reports the shortage. Paying matsu opens a
		// dialog whose confirm leads on to the buy-matsu dialog.
		Buy(Pajama).TryBuy(false); Player.Step();
		Assert.EndsWith("購入できません|赤塚札が不足しています!!", Dialog());
		Buy(Suit).TryBuy(true); Player.Step();
		Assert.StartsWith("NoHavingMatsuDialog", Dialog());
		Yes();
		Assert.StartsWith("BuyMatsuDialog", Dialog());
		Player.Execute("click DialogUI.OnClickCloseDialog");
		// Neither failed attempt grants an outfit.
		Assert.Equal(0, s.GetHavingItemNum(Pajama) + s.GetHavingItemNum(Suit));

		s.RealMoney = 20; s.VirtualMoney = 300;
		// Both currencies cover Jersey. Paying matsu takes only the 20 matsu and leaves the 300
		// akatsuka.
		Buy(Jersey).TryBuy(true);
		Yes();
		Assert.Equal((1, 0, 300), (s.GetHavingItemNum(Jersey), s.RealMoney, s.VirtualMoney));
		Assert.Equal("300", Text(page, "shopPageAkatsuka"));
		// Jersey is now worn, so trying it again only reports that and charges nothing.
		Buy(Jersey).TryBuy(false); Player.Step();
		Assert.EndsWith("もうこの服を着ているよ！", Dialog());
		Assert.Equal(300, s.VirtualMoney);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APaidMatsuPackIsAddedOnConsume()
	{
		var page = OpenShop();
		var s = Game.Status;
		// The matsu each pack adds, indexed by pack number minus one.
		var packs = new[] { 50, 300, 600, 1500, 3000, 5000 };
		// While set, billing reports a paid purchase. The finally resets it so the failing default
		// holds elsewhere.
		AndroidInAppPurchaseManager.PayForTests = true;
		try
		{
			for (int n = 1; n <= 6; n++)
			{
				var before = s.RealMoney;
				Player.Execute("click ShopPageController.OnClickMatsuShop");
				Find<DialogUI>().GetComponent<ShopController>().BuyMatsu(n);
				Player.Step();
				Yes();
				// Each pack adds its amount on top of what was held, e.g. pack 3 adds 600.
				Assert.Equal(before + packs[n - 1], s.RealMoney);
				Assert.Equal(s.RealMoney.ToString(), Text(page, "shopPageMatsu"));
			}
		}
		finally { AndroidInAppPurchaseManager.PayForTests = false; }
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LibraryListsOutfitsAndDrawsThemInTheDetailWindow()
	{
		Game.NewGameWith("Osomatsu");
		Game.Status.Level = 5;
		Game.Status.AddItem(Pajama, 1);
		Oso.Cloth = Item(Pajama);
		// The game is restarted from the logo so the library opens on a loaded save with Pajama
		// worn. At level 5 the logo waits for the downloads, hence the 8 seconds.
		Player.Stop();
		Game.Start("wait 8", "tap", "wait 2", "click RoomsController.OnClickLibraryIcon", "wait 0.2");
		var lib = Find<LibraryPageController>();
		// Osomatsu has 3 of 7 outfits and poses (43), the others 2 of 7 (29).
		Assert.Equal("31", Text(lib, "completedRate"));
		// No character is complete yet, so no hanamaru mark is active.
		Assert.DoesNotContain(Build.Get<List<GameObject>>(lib, "hanamarus"), m => m.activeSelf);

		// The special is owned before the list is opened, so it is built with its button open.
		Game.Status.AddItem(Special().itemID, 1);
		Player.Execute("click LibraryPageController.OnClickNeetIcon おそ松");
		var buttons = lib.GetComponentsInChildren<ClotheLibraryButton>();
		// Buttons 0, 1 and 4 (Usual, Pajama, the special) are open; 2 and 3 show the lock instead.
		Assert.Equal(new[] { true, true, false, false, true }, buttons.Select(b => On(b, "clotheLibraryButton")));
		Assert.Equal(new[] { false, false, true, true, false }, buttons.Select(b => On(b, "lockButton")));
		// Pajama was just added with AddItem, so its button shows the new mark.
		Assert.Equal(("cloth_02", "パジャマ", true), (Build.Get<Image>(buttons[1], "clotheIcon").sprite.name, Text(buttons[1], "clotheName"), On(buttons[1], "newIcon")));
		Player.Execute("click ClotheLibraryButton#3.OnClickButton true");
		Assert.EndsWith("まだ解放\nされていません", Dialog());
		Player.Execute("click DialogUI.OnClickCloseDialog");

		var image = Build.Get<Image>(lib, "inDetailWindowNeet");
		// Each tuple is a button index and a pattern for the detail sprite. The f01–f04 range
		// accepts any of four frames, while the special has a single sprite.
		foreach (var (i, sprite) in new[] { (1, "^osomatsu_p01_c02_f0[1-4]$"), (4, "^osomatsu_special$"), (0, "^osomatsu_p01_c01_f0[1-4]$") })
		{
			buttons[i].OnClickButton(false); Player.Step();
			Assert.Equal((true, false, "おそ松"), (On(lib, "clotheDetail"), On(lib, "clotheList"), Text(lib, "clotheDetailNeetName")));
			Assert.Matches(sprite, image.sprite.name);
			Player.Execute("click LibraryPageController.OnClickCloseDetailedWindow");
			Assert.Equal((false, true), (On(lib, "clotheDetail"), On(lib, "clotheList")));
		}
		// The new marks show once.
		Player.Execute("click LibraryPageController.OnClickCloseClothesList");
		Player.Execute("click LibraryPageController.OnClickNeetIcon おそ松");
		Assert.DoesNotContain(lib.GetComponentsInChildren<ClotheLibraryButton>(), b => On(b, "newIcon"));
		// Closing the page puts the shown character back in the outfit he wears.
		Assert.Same(Item(Usual), Oso.Cloth);
		Player.Execute("click LibraryPageController.OnClickClose");
		Player.Execute("wait 0.2");
		Assert.Null(Find<LibraryPageController>());
		Assert.Same(Item(Pajama), Oso.Cloth);

		// All of Osomatsu's (100, marked), and Karamatsu's 3 of 7 (43): (100 + 43 + 4 * 29) / 6.
		foreach (var item in GameModel.itemList.Where(i => i.neetKind == NeetType.Kind.Osomatsu)) Game.Status.AddItem(item.itemID, 1);
		Game.Status.AddItem(0x10201, 1);
		Player.Execute("click RoomsController.OnClickLibraryIcon");
		lib = Find<LibraryPageController>();
		Assert.Equal("43", Text(lib, "completedRate"));
		// Only Osomatsu's mark shows, since he alone has every item.
		Assert.Equal(new[] { "Osomatsu_hanamaru" }, Build.Get<List<GameObject>>(lib, "hanamarus").Where(m => m.activeSelf).Select(m => m.name));
		Assert.Empty(Engine.Exceptions);
	}
}
