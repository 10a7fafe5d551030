// The game's two scenes, "Boot" and "Main", and their prefabs, built in code as the engine would load them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

public static class Scenes
{
	public static readonly string[] Names = { "Osomatsu", "Karamatsu", "Choromatsu", "Ichimatsu", "Juushimatsu", "Todomatsu" };
	static readonly string[] Bgms = { "MainBGM", "OtherBGM" };
	static readonly string[] Ses = { "ButtonSE", "BuySE", "CoinSE", "FukidashiSE", "CloseSE", "NeetTapSE", "HeavyOKSE", "LightOKSE", "ScreenShotSE", "ScrollSE" };

	/// <summary>Registers the scenes and the audio prefabs that the game loads by path.</summary>
	public static void Register()
	{
		// Player.Start calls Register on every fresh start and then loads "Boot" by name, so that
		// name has to match exactly. Each callback builds its scene's objects only when the scene
		// is loaded.
		SceneManager.Register("Boot", BootScene);
		SceneManager.Register("Main", MainScene);
		// Each path is "AudioSources/" plus the name, e.g. "AudioSources/MainBGM". Music gets a
		// 90-second clip and no AudioDestroyHelper; sound effects get a half-second clip plus the
		// helper.
		foreach (var n in Bgms) Resources.Register("AudioSources/" + n, Audio(n, 90f, false));
		foreach (var n in Ses) Resources.Register("AudioSources/" + n, Audio(n, 0.5f, true));
	}

	static GameObject Audio(string name, float length, bool se)
	{
		return Engine.Prefab(name, go =>
		{
			// The clip carries only a name and a length. Player's Describe prints clip.name, so
			// "show" lists which sound a source holds.
			go.AddComponent<AudioSource>().clip = new AudioClip { name = name, length = length };
			if (se) go.AddComponent<AudioDestroyHelper>();
		});
	}

	/// <summary>The folder of the game's data files (copied beside the program, else src/Data).</summary>
	public static string DataDir
	{
		get
		{
			// The search order is: first a Data folder beside the program, then each parent
			// folder's src/Data. neet.json is the file that marks the folder; the other json files
			// are read from the same place.
			var here = Path.Combine(AppContext.BaseDirectory, "Data");
			if (File.Exists(Path.Combine(here, "neet.json"))) return here;
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "src", "Data", "neet.json"))) return Path.Combine(d.FullName, "src", "Data");
			// The property is worked out again on every get, so each Data call repeats the disk
			// search.
			throw new DirectoryNotFoundException("src/Data");
		}
	}

	static TextAsset Data(string name)
	{
		// Reads the whole "<name>.json" from DataDir, e.g. Data("work") reads work.json. A missing
		// file throws and stops the scene build.
		return new TextAsset(File.ReadAllText(Path.Combine(DataDir, name + ".json"))) { name = name };
	}

	static List<Sprite> Sprites(params string[] names) { return names.Select(Spr).ToList(); }

	// ---------------- Boot ----------------
	static void BootScene()
	{
		// ui is false, so GameModel is a plain object at the scene root. The model's storage is
		// set directly, and its private json fields are set through Build.Set.
		var go = Obj("GameModel", null, false);
		var model = go.AddComponent<GameModel>();
		model.storage = go.AddComponent<DataStorage>();
		model.storage.fileName = "savedata";
		// Set looks up the field by name through the base types. A misspelled name throws
		// MissingFieldException rather than being ignored.
		Set(model, "neetJson", Data("neet"));
		Set(model, "workJson", Data("work"));
		Set(model, "common_json", Data("common"));
		Set(model, "level_json", Data("level"));
		Set(model, "tips_json", Data("tips"));
		go.AddComponent<DontDestroyOnLoadObject>();
		// Make builds a UI object only when the parent is a RectTransform. A plain Transform
		// parent, as here, or a null parent gives non-UI children. These five recorders sit under
		// GameModel.
		Make<StatusDataRecorder>(go.transform, false);
		Make<TutorialRecorder>(go.transform, false);
		Make<UnlockRecorder>(go.transform, false);
		Make<LogoutRecorder>(go.transform, false);
		Make<TouchCounter>(go.transform, false);
		// Of the objects at the Boot root, only ChangeSceneListener gets a Linker.
		// BootSceneController is added last, after the model and its recorders exist.
		Make<ChangeSceneListener>(null, true);
		Make<BootSceneController>(null, false);
	}

	// ---------------- Main ----------------
	static void MainScene()
	{
		// The camera is non-UI. The canvas is a UI object sized to the screen, and the page flow,
		// dialogs and speech bubbles are made under it.
		Obj("Camera", null, false).AddComponent<Camera>();
		var canvas = Obj("Canvas", null, true);
		((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		var c = canvas.transform;

		// Shared consoles.
		var consoles = Obj("Consoles", null, false).transform;
		// Consoles is non-UI, so every console below is a plain object. Each one gets a Linker
		// aimed at its component.
		Make<CloneObjectCreater>(consoles, true);
		Make<TouchScreenListener>(consoles, true);
		Make<AudioPlayerConsole>(consoles, true);
		Make<LotteryConsole>(consoles, true);
		Make<TweenConsoleCreater>(consoles, true);
		Make<TweenAnimationConsole>(consoles, true);
		Make<LevelModel>(consoles, true);

		// The page flow and its fifteen prefabs; pages are made beside it, under the Canvas.
		var main = Make<MainSceneController>(c, true);
		// Fill skips every field whose name contains "prefab" (case aside), so all fifteen prefab
		// fields must be set here by hand. Each prefab is built right away, before Fill runs.
		Set(main, "selectPagePrefab", CharacterSelectPage());
		Set(main, "mainPagePrefab", MainPage());
		// Page fills TitleSceneController before this action runs, so the "button" field already
		// holds the Image child that Fill made.
		Set(main, "titlePrefab", Page<TitleSceneController>("Title", t => Get<Image>(t, "button").sprite = Spr("title_start")));
		Set(main, "loadingPrefab", LoadingPage());
		Set(main, "logoPrefab", Prefab("Logo", go => { go.AddComponent<Image>().sprite = Spr("logo"); Add<LogoPageController>(go, true); }));
		Set(main, "neetModelPrefab", Neet());
		Set(main, "coinModelPrefab", Prefab("Coin", go => { go.AddComponent<Image>().sprite = Spr("coin"); go.AddComponent<CoinUI>(); }));
		Set(main, "tutorialModelPrefab", Tutorial());
		Set(main, "timerModelPrefab", Timer());
		Set(main, "workControllerPrefab", WorkController());
		Set(main, "settingPagePrefab", SettingPage());
		Set(main, "shopPagePrefab", ShopPage());
		// Link is true, so the WorkListPage root also gets a Linker. Its two buttons are added
		// after Fill and are kept in no field.
		Set(main, "workListPagePrefab", Page<WorkListPage>("WorkListPage", p => { Button(p.transform, "Doping"); Button(p.transform, "Close"); }, true));
		Set(main, "libraryPagePrefab", LibraryPage());
		Set(main, "downloadingPagePrefab", Page<DownLoadingPageController>("DownloadingPage", d =>
		{
			// Gives six sprites in Names order, e.g. "downloading_osomatsu".
			Set(d, "loadingNeets", Sprites(Names.Select(n => "downloading_" + n.ToLower()).ToArray()));
			// Fill makes progressBar and, since it is a game component, fills its fields in turn.
			// Bar can only read targetImage after that.
			Bar(Get<SliderBarConsole>(d, "progressBar"));
		}));
		// Runs after the Set calls above: Fill only gives children to scene-object fields that are
		// still unset, so values set by hand are kept.
		Fill(main);

		Dialogs(c);

		// The speech-bubble controller is linked. Three of its bubble prefabs are vertical, and
		// the special sleep one is not.
		var fuki = Make<FukidashiController>(c, true);
		Set(fuki, "clotheFukidashiJson", Data("fukidashi"));
		Set(fuki, "standFukidashiPrefab", Fukidashi("StandFukidashi", true));
		Set(fuki, "sitFukidashiPrefab", Fukidashi("SitFukidashi", true));
		Set(fuki, "sleepFukidashiPrefab", Fukidashi("SleepFukidashi", true));
		Set(fuki, "spSleepFukidashiPrefab", Fukidashi("SpSleepFukidashi", false));
		Set(fuki, "standPos", new Vector3(-130, 330, 0));
		Set(fuki, "sitPos", new Vector3(-150, 250, 0));
		Set(fuki, "sleepPos", new Vector3(-100, 150, 0));
		Set(fuki, "specialPos", new Vector3(-130, 300, 0));

		// Ads: AdSelector finds its Interstitial and Video children in Awake.
		var ad = Make<Ad.AdSelector>(null, true, "AdSelector");
		// The ad objects have no RectTransform parent, so they are non-UI. They must be children
		// of AdSelector for it to find them.
		var inter = Make<Ad.Interstitial>(ad.transform, false, "Interstitial");
		// The "prefab" field takes the AutoDestroyInterstitial component, not the prefab's
		// GameObject, hence the GetComponent on the built prefab.
		Set(inter, "prefab", Engine.Prefab("AutoDestroyInterstitial", go =>
		{
			go.AddComponent<Ad.AutoDestroyInterstitial>();
			Obj("Chartboost", go.transform, false).AddComponent<Ad.ChartboostInterstitial>();
			Obj("Nend", go.transform, false).AddComponent<NendAdInterstitialControl>();
		}).GetComponent<Ad.AutoDestroyInterstitial>());
		var video = Obj("Video", ad.transform, false);
		// cacheOnStart is set on ChartboostVideo right after it is added. The Video component goes
		// on the same object.
		Set(video.AddComponent<Ad.ChartboostVideo>(), "cacheOnStart", true);
		video.AddComponent<Ad.Video>();
		// This is a second NendAdInterstitialControl, at the scene root, besides the one in the
		// interstitial prefab. Show prints its notice when any of them IsShowing.
		Make<NendAdInterstitialControl>(null, true);

		// Downloads from level 5, from the resources server.
		var download = Make<Download>(null, true);
		// DownloadTest shares Download's object. The level-five downloader is a child of it.
		download.gameObject.AddComponent<DownloadTest>();
		var five = Obj("LevelFiveOrStartDownload", download.transform, false);
		// The download list is the lowercased names, e.g. "osomatsu".
		Set(five.AddComponent<MultiDownloader>(), "list", Names.Select(n => n.ToLower()).ToList());
		five.AddComponent<LevelFiveOrStartDownload>();
		// The tags are set right after the objects are made, before any later frame runs.
		Make<RemoteVersionJson>(null, false).tag = "RemoteVersionJson";
		Make<LocalVersionJson>(null, false).tag = "LocalVersionJson";

		Make<ShoppingCenter>(null, true, "ShoppingCenter");
		Make<ShopController>(null, false);
		Make<LoginBounesController>(null, true);
		var push = Make<LocalPush>(null, false, "LocalPush");
		// localPush is a public field, set to a component on LocalPush's own object.
		push.localPush = push.gameObject.AddComponent<MyLocalPushNotification>();
		Make<AndroidStoreManager>(null, false);
		Make<FacebookHelper>(null, false);
		Make<ApplovinController>(null, false);
	}

	/// <summary>A page prefab: the component (with a Linker when link) on the root, its fields filled.</summary>
	static GameObject Page<T>(string name, Action<T> more = null, bool link = false) where T : MonoBehaviour
	{
		// Order inside the prefab: add the component (plus a Linker when link), then Fill it, then
		// run more. The more action can therefore read the children Fill made and add extra parts.
		return Prefab(name, go =>
		{
			var page = Fill(Add<T>(go, link));
			more?.Invoke(page);
		});
	}

	static void Bar(SliderBarConsole bar)
	{
		// The bar is up to 400 by 20. The target image starts 0 wide and 20 high, which is an
		// empty bar.
		Set(bar, "maxWidth", 400f);
		Set(bar, "maxHeight", 20f);
		Get<Image>(bar, "targetImage").rectTransform.sizeDelta = new Vector2(0, 20);
	}

	static GameObject CharacterSelectPage()
	{
		return Prefab("CharacterSelectPage", go =>
		{
			var page = Add<CharacterSelectPageController>(go);
			var icons = new List<GameObject>();
			var frames = new List<GameObject>();
			foreach (var n in Names)
			{
				// Each icon is a Button (with an Image) named after the character. Its hidden
				// selection frame is a child, so characterIcons[i] and iconFrames[i] refer to the
				// same character.
				var icon = Button(go.transform, n);
				icon.GetComponent<Image>().sprite = Spr("select_" + n.ToLower());
				var frame = Obj("SelectedStatus_" + n, icon.transform);
				frame.AddComponent<Image>();
				frame.SetActive(false);
				icons.Add(icon);
				frames.Add(frame);
			}
			Set(page, "characterIcons", icons);
			Set(page, "iconFrames", frames);
			Button(go.transform, "Start");
			Set(page, "returnArrow", Button(go.transform, "returnArrow"));
			// returnArrow holds a GameObject, which Off accepts as it is. The arrow starts
			// inactive; the Start button is kept in no field.
			Off(page, "returnArrow");
		});
	}

	static GameObject MainPage()
	{
		// RewardBrother is built once, before MainPage, and the same prefab is later handed to
		// RewardBrotherController.
		var brother = Prefab("RewardBrother", go =>
		{
			var ui = Add<RewardBrotherUI>(go);
			go.AddComponent<TweenAnimationConsole>();
			Set(ui, "brothers", Sprites(Names));
			Set(ui, "books", Sprites("book_1", "book_2"));
			Fill(ui);
			// The "button" field is a GameObject, so Fill made a bare child for it; the Button
			// component is added here.
			Get<GameObject>(ui, "button").AddComponent<Button>();
		});
		return Prefab("MainPage", go =>
		{
			var rooms = Add<RoomsController>(go, true);
			// WorkRoom sits one screen width to the right, so the move range runs from minus the
			// width to 0. For example, with a width of 1080 the range is −1080 to 0.
			Set(rooms, "maxMoveDistance", 0f);
			Set(rooms, "minMoveDistance", -(float)Screen.width);
			var move = Obj("MoveObject", go.transform);
			rooms.MoveObject = move.transform;
			Obj("LivingRoom", move.transform).AddComponent<Image>().sprite = Spr("living_room");
			var work = Obj("WorkRoom", move.transform);
			work.AddComponent<Image>().sprite = Spr("work_room");
			work.transform.localPosition = new Vector3(Screen.width, 0, 0);
			// These public Transform fields are assigned directly. They are all under MoveObject,
			// except WorkingItemPos, which is under WorkRoom.
			rooms.CoinsPool = Obj("CoinsPool", move.transform).transform;
			rooms.brotherBox = Obj("brotherBox", move.transform).transform;
			rooms.FukidashiBox = Obj("FukidashiBox", move.transform).transform;
			rooms.WorkingItemPos = Obj("WorkingItemPos", work.transform).transform;

			var workIcons = Obj("workRoomicons", go.transform);
			Button(workIcons.transform, "workList");
			Set(rooms, "workRoomicons", workIcons);
			Set(rooms, "cameraicon", Button(go.transform, "camera"));
			Set(rooms, "shopicon", Button(go.transform, "shop"));
			Set(rooms, "leftArrow", Button(go.transform, "left_Arrow"));
			Set(rooms, "rightArrow", Button(go.transform, "right_Arrow"));
			foreach (var b in new[] { "setting", "library", "news" }) Button(go.transform, b);
			// Fill only makes the fields still unset, among them the expBar that Bar sizes next.
			Fill(rooms);
			Bar(Get<SliderBarConsole>(rooms, "expBar"));
			// The work-room icons and the left arrow start inactive.
			Off(rooms, "workRoomicons", "leftArrow");

			// The controller gets its own linked child, under MainPage's root.
			var brothers = Add<RewardBrotherController>(Obj("RewardBrotherController", go.transform), true);
			Set(brothers, "rewardBrotherPrefab", brother);
		});
	}

	static GameObject LoadingPage()
	{
		return Page<LoadingPageController>("LoadingPage", l =>
		{
			// Six loading strings in the order given.
			Set(l, "loadingList", new List<string> { "N", "o", "w", " L", "oad", "ing..." });
			Set(l, "loadingNeets", Sprites(Names.Select(n => "loading_" + n.ToLower()).ToArray()));
		});
	}

	static GameObject Neet()
	{
		GameObject Mark(string name)
		{
			// Sprite names are lowercased, e.g. "Heart" loads "heart". Each mark prefab also gets
			// a TweenAnimationConsole.
			return Prefab(name, go => { go.AddComponent<Image>().sprite = Spr(name.ToLower()); go.AddComponent<TweenAnimationConsole>(); });
		}
		var heart = Mark("Heart");
		var star = Mark("Star");
		return Prefab("Neet", go =>
		{
			var image = go.AddComponent<Image>();
			image.sprite = Spr("neet_blank");
			var ui = Add<NeetUI>(go);
			Set(ui, "neetImage", image);
			Set(ui, "heart", heart);
			Set(ui, "star", star);
			// There is one special-clothes sprite per name in Names order, e.g.
			// "karamatsu_special". The field name is used as it stands.
			Set(ui, "defalutSpecialClotheImage", Sprites(Names.Select(n => n.ToLower() + "_special").ToArray()));
			go.AddComponent<Button>();
		});
	}

	static GameObject Tutorial()
	{
		return Page<TutorialUI>("Tutorial", t =>
		{
			var move = Get<GameObject>(t, "moveObject").transform;
			var pages = new List<GameObject>();
			for (int i = 1; i <= 5; i++)
			{
				var page = Obj("Page" + i, move);
				page.AddComponent<Image>().sprite = Spr("tutorial_" + i);
				// The pages sit one screen width apart: x = 0, W, 2W, 3W and 4W for W =
				// Screen.width. moveDistance is W, which is one page.
				page.transform.localPosition = new Vector3(Screen.width * (i - 1), 0, 0);
				pages.Add(page);
			}
			Set(t, "PagePoints", pages);
			Set(t, "moveDistance", (float)Screen.width);
			Button(t.transform, "Close");
		});
	}

	static GameObject Timer()
	{
		return Prefab("Timer", go =>
		{
			var ui = Add<TimerUI>(go, true);
			go.AddComponent<TweenAnimationConsole>();
			// Build.Prefab gives the root a RectTransform, and that is stored here before Fill so
			// Fill leaves the field alone.
			Set(ui, "rectTransform", go.transform);
			Fill(ui);
			Get<GameObject>(ui, "timer").AddComponent<Image>().sprite = Spr("timer");
			go.AddComponent<Button>();
		});
	}

	static GameObject WorkController()
	{
		// The WorkUI page root gets its Button after Fill.
		var workUI = Page<WorkUI>("WorkUI", w => w.gameObject.AddComponent<Button>());
		var item = Prefab("WorkingItem", go => go.AddComponent<Image>().sprite = Spr("working_item"));
		return Prefab("WorkController", go =>
		{
			var works = Add<WorksController>(go, true);
			// TimerModel shares the WorksController object, and both are linked.
			Add<TimerModel>(go, true);
			Set(works, "workModelPrefab", workUI);
			Set(works, "workItemPrefab", item);
			Set(works, "workItemSprites", Sprites("bag_working", "seal_working", "flower_working", "envelope_working"));
		});
	}

	static GameObject SettingPage()
	{
		return Prefab("SettingPage", go =>
		{
			var s = Add<SettingPageController>(go, true);
			var buttons = Obj("mainButtons", go.transform);
			foreach (var b in new[] { "SelectCharacter", "Tutorial", "Help", "AppList", "Sound" }) Button(buttons.transform, b);
			var bgm = Obj("bgmSetting", go.transform);
			// Each of the four toggles is stored in the field of the same name. The Back button is
			// not stored.
			foreach (var b in new[] { "bgmOnButton", "bgmOffButton", "seOnButton", "seOffButton" }) Set(s, b, Button(bgm.transform, b));
			Button(bgm.transform, "Back");
			Set(s, "mainButtons", buttons);
			Set(s, "bgmSetting", bgm);
			Set(s, "closeSettingPageButton", Button(go.transform, "closeSettingPageButton"));
			Fill(s);
			// Fill makes the OpenUrl child first, and its TargetURL is set afterwards.
			Set(Get<OpenUrl>(s, "openUrl"), "TargetURL", "http://sample-app.example/apps.html");
			// The bgm panel starts hidden, and mainButtons stays visible.
			bgm.SetActive(false);
		});
	}

	static GameObject ShopPage()
	{
		var buy = Prefab("ClotheBuyButton", go =>
		{
			var b = Add<ClotheBuyButton>(go);
			go.AddComponent<Button>();
			var t = go.transform;
			var onlyAka = Obj("onlyAkatsukaPrice", t);
			var both = Obj("akaAndMatsuPrice", t);
			var onlyMatsu = Obj("onlyMatsuPrice", t);
			Set(b, "onlyAkatsukaPrice", onlyAka);
			Set(b, "akaAndMatsuPrice", both);
			Set(b, "onlyMatsuPrice", onlyMatsu);
			Set(b, "onlyAkatsukaLabel", Label(onlyAka.transform, "onlyAkatsukaLabel"));
			Set(b, "akaAnadMatsuLabelforAkatsuka", Label(both.transform, "akaAnadMatsuLabelforAkatsuka"));
			Set(b, "akaAnadMatsuLabelforMatsu", Label(both.transform, "akaAnadMatsuLabelforMatsu"));
			Set(b, "onlyMatsuLabel", Label(onlyMatsu.transform, "onlyMatsuLabel"));
			Set(b, "changeClothe", Button(t, "changeClothe"));
			// Fill runs after the hand-set fields, so only the rest, such as "blocker", get new
			// children.
			Fill(b);
			// The three price panels, the change button and the blocker all start inactive.
			Off(b, "onlyAkatsukaPrice", "akaAndMatsuPrice", "onlyMatsuPrice", "changeClothe", "blocker");
		});
		return Prefab("ShopPage", go =>
		{
			var s = Add<ShopPageController>(go, true);
			Set(s, "clotheBuyButtonPrefab", buy);
			var buttons = Obj("mainButtons", go.transform);
			foreach (var b in new[] { "MatsuShop", "SuitShop", "DrinkShop", "Close" }) Button(buttons.transform, b);
			Set(s, "mainButtons", buttons);
			var clothes = Obj("clothesShop", go.transform);
			Set(s, "clothesShop", clothes);
			Set(s, "clothesContent", Obj("clothesContent", clothes.transform));
			Button(clothes.transform, "Back");
			var drinks = Obj("drinkShop", go.transform);
			Set(s, "drinkShop", drinks);
			// The drink panel carries its own ShopController and five drink buttons.
			drinks.AddComponent<ShopController>();
			for (int i = 1; i <= 5; i++) Button(drinks.transform, "Drink" + i);
			Button(drinks.transform, "Back");
			Fill(s);
			// clothesShopTitle and drinkShopTitle exist only because Fill made them; Off then
			// hides them together with both shop panels.
			Off(s, "clothesShopTitle", "drinkShopTitle", "clothesShop", "drinkShop");
		});
	}

	static GameObject LibraryPage()
	{
		var button = Prefab("ClotheLibraryButton", go =>
		{
			var b = Add<ClotheLibraryButton>(go);
			var owned = Button(go.transform, "clotheLibraryButton");
			Set(b, "clotheLibraryButton", owned);
			Set(b, "clotheIcon", Obj("clotheIcon", owned.transform).AddComponent<Image>());
			Set(b, "clotheName", Label(owned.transform, "clotheName"));
			Set(b, "newIcon", Obj("newIcon", owned.transform));
			Set(b, "lockButton", Button(go.transform, "lockButton"));
			Off(b, "clotheLibraryButton", "lockButton", "newIcon");
		});
		// Indexed by the same i as Names, so this array needs at least as many entries as Names. A
		// shorter one throws when the loop reaches past its end.
		var jp = new[] { "おそ松", "カラ松", "チョロ松", "一松", "十四松", "トド松" };
		return Prefab("LibraryPage", go =>
		{
			var l = Add<LibraryPageController>(go, true);
			Set(l, "clotheLibraryButtonPrefab", button);
			var main = Obj("main", go.transform);
			Set(l, "main", main);
			Set(l, "completedRate", Label(main.transform, "completedRate"));
			var marks = new List<GameObject>();
			for (int i = 0; i < Names.Length; i++)
			{
				// Each icon is named from jp[i], and its hidden mark from Names[i] plus
				// "_hanamaru". hanamarus[i] matches Names[i].
				var icon = Button(main.transform, jp[i]);
				var mark = Obj(Names[i] + "_hanamaru", icon.transform);
				mark.SetActive(false);
				marks.Add(mark);
			}
			Set(l, "hanamarus", marks);
			Button(main.transform, "Close");
			var list = Obj("clotheList", go.transform);
			Set(l, "clotheList", list);
			Set(l, "clotheListNeetName", Label(list.transform, "clotheListNeetName"));
			Set(l, "listContent", Obj("listContent", list.transform).transform);
			Button(list.transform, "Back");
			var detail = Obj("clotheDetail", go.transform);
			Set(l, "clotheDetail", detail);
			Set(l, "clotheDetailNeetName", Label(detail.transform, "clotheDetailNeetName"));
			Set(l, "inDetailWindowNeet", Obj("inDetailWindowNeet", detail.transform).AddComponent<Image>());
			Button(detail.transform, "Back");
			Set(l, "defalutSpecialClotheImage", Sprites(Names.Select(n => n.ToLower() + "_special").ToArray()));
			Fill(l);
			// Only the "main" panel starts visible; the list and detail panels are hidden after
			// Fill.
			list.SetActive(false);
			detail.SetActive(false);
		});
	}

	// ---------------- dialogs and speech bubbles ----------------
	static readonly string[] Optional = { "dialogSprite", "snsButton", "work_lv", "work_matsu", "work_akatsuka", "work_time", "reward_EXP", "reward_Money", "normalButtons", "onlyNoButton" };

	/// <summary>A dialog prefab: DialogUI with its texts and buttons; the optional parts not kept are hidden.</summary>
	static GameObject Dialog(string name, string keep, Action<GameObject> more = null)
	{
		return Prefab(name, go =>
		{
			var ui = Add<DialogUI>(go);
			var yesNo = Obj("normalButtons", go.transform);
			// Yes is kept as OKButton, and No is kept in no field. normalButtons is set before
			// Fill so Fill does not replace it.
			ui.OKButton = Button(yesNo.transform, "Yes");
			Button(yesNo.transform, "No");
			Set(ui, "normalButtons", yesNo);
			Fill(ui);
			// onlyNoButton was made by Fill. Its Close button is a child, so hiding that part
			// hides Close too.
			Button(Get<GameObject>(ui, "onlyNoButton").transform, "Close");
			// Every Optional entry not named in keep is hidden, e.g. keep "normalButtons" hides
			// the other nine. Names in keep that are not in Optional have no effect.
			Off(ui, Optional.Except(keep.Split(' ')).ToArray());
			// more runs after the hiding, so it can add children to parts that are already
			// inactive.
			more?.Invoke(go);
		});
	}

	static void Dialogs(Transform canvas)
	{
		// DialogController is linked and placed under the canvas. Each of its nine prefab fields
		// gets a dialog with a different set of kept parts.
		var d = Make<DialogController>(canvas, true);
		Set(d, "noImagePrefab", Dialog("Dialog", "normalButtons onlyNoButton"));
		Set(d, "imagePrefab", Dialog("ImageDialog", "dialogSprite snsButton normalButtons onlyNoButton"));
		Set(d, "snsPrefab", Dialog("SnsDialog", "dialogSprite snsButton onlyNoButton", go =>
		{
			// snsButton is kept for this dialog, and its three share buttons are added under it.
			var sns = Get<GameObject>(go.GetComponent<DialogUI>(), "snsButton").transform;
			foreach (var n in new[] { "FaceBook", "Twitter", "Line" }) Button(sns, n);
		}));
		Set(d, "newPrefab", Dialog("NewsDialog", "onlyNoButton", go =>
		{
			var frame = Obj("NewsFrame", go.transform);
			((RectTransform)frame.transform).sizeDelta = new Vector2(560, 800);
			// The linked GetAnchorsHelper targets the 560 by 800 NewsFrame.
			Set(Add<GetAnchorsHelper>(go, true), "target", frame);
		}));
		Set(d, "buyMatsuPrefab", Dialog("BuyMatsuDialog", "onlyNoButton", go =>
		{
			go.AddComponent<ShopController>();
			// The buy dialog has its own ShopController and six buttons, Matsu1 to Matsu6.
			for (int i = 1; i <= 6; i++) Button(go.transform, "Matsu" + i);
		}));
		Set(d, "unlockWorkPrefab", Dialog("UnlockWorkDialog", "dialogSprite work_lv work_matsu work_akatsuka normalButtons onlyNoButton"));
		Set(d, "runWorkPrefab", Dialog("RunWorkDialog", "dialogSprite work_time normalButtons"));
		Set(d, "workCompletedPrefab", Dialog("WorkCompletedDialog", "reward_EXP reward_Money normalButtons onlyNoButton"));
		Set(d, "noHavingMatsuPrefab", Dialog("NoHavingMatsuDialog", "normalButtons"));
	}

	static GameObject Fukidashi(string name, bool vertical)
	{
		// Each call builds its own TextBox prefab, so each of the four bubbles has a separate one.
		var box = Prefab("TextBox", go => go.AddComponent<Text>());
		return Prefab(name, go =>
		{
			var ui = Add<FukidashiUI>(go);
			go.AddComponent<Image>().sprite = Spr(name.ToLower());
			go.AddComponent<Button>();
			Set(ui, "isVerticalType", vertical);
			Set(ui, "textBoxPrefab", box);
			Set(ui, "font", Resources.Load<Font>("Fonts/heart"));
			var columns = new List<GameObject>();
			// Four empty column objects. Player's Show prints a column of more than two one-letter
			// text boxes on one line.
			for (int i = 1; i <= 4; i++) columns.Add(Obj("Column" + i, go.transform));
			Set(ui, "verticalMessageBoxsPos", columns);
			Fill(ui);
		});
	}
}
