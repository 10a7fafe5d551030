// The reward brother and his video ad, the ad doubling a work's reward, the news ad in the
// web view, the screenshot and its sharing; and the rules they rest on (the reward draw, its amounts, the escaping).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// Most tests here start their own game through Game and end by asserting that Engine.Exceptions is
/// empty, so an exception caught on the frame loop fails the test even when every other check
/// passes.
/// </summary>
public class AdTests
{
	/// <summary>
	/// Flags for the private instance members reached by reflection below: DialogUI's Text fields
	/// and RewardBrotherModel's draw and amount methods.
	/// </summary>
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// GetField returns null for an unknown name, so a misspelled field name fails with a
	/// NullReferenceException rather than with an assertion message.
	/// </summary>
	static string Text(DialogUI d, string field) { return ((Text)typeof(DialogUI).GetField(field, Private).GetValue(d)).text; }

	/// <summary>
	/// The three balances in a fixed order (TotalExp, VirtualMoney, RealMoney), so a test can add a
	/// reward at index 0, 1 or 2 and then compare whole arrays.
	/// </summary>
	static int[] Wallet() { var s = Game.Status; return new[] { s.TotalExp, s.VirtualMoney, s.RealMoney }; }

	/// <summary>
	/// SdkCalls.Recorded only grows; a test takes its Count before an action and reads just the
	/// entries added after it.
	/// </summary>
	static string[] CallsSince(int from) { return SdkCalls.Recorded.Skip(from).ToArray(); }

	/// <summary>A new game that reaches level 3, run until the brother comes: 180 s in the living room.</summary>
	static RewardBrotherUI BrotherComes(string character)
	{
		Game.NewGameWith(character, "click TutorialUI.OnClickClose");
		Game.Status.Level = 3;
		// Absent at 179 s and present at 181 s, which places the 180 s countdown within a second
		// on either side.
		Do("wait 179");
		Assert.Null(Find<RewardBrotherUI>());
		Do("wait 2");
		var brother = Find<RewardBrotherUI>();
		Assert.Equal("brotherBox", brother.transform.parent.name);
		Do("click RewardBrotherUI.OnClick");
		// The title confirms that the click opened the brother's offer and not some other dialog.
		Assert.Equal("ラッキーチャンス！", Text(Find<DialogUI>(), "title"));
		return brother;
	}

	[Fact]
	public void TheBrothersVideoGivesTheDrawnRewardAndHeComesAgainInTheLivingRoomOnly()
	{
		var brother = BrotherComes("Osomatsu");
		Assert.Equal("Karamatsu", brother.transform.Find("brother").GetComponent<Image>().sprite.name);
		Assert.Equal(new Vector3(360, -500, 0), ((RectTransform)brother.transform).anchoredPosition3D);
		var message = Text(Find<DialogUI>(), "message");
		var expected = Wallet();
		// The drawn reward is only visible through the message, so the expected wallet is built
		// from whichever of the three texts appeared; 4, 15 and 3 are the level 3 amounts checked
		// in the last test.
		if (message == "動画を見たら\n経験値を4\n獲得できるよ") expected[0] += 4;
		else if (message == "動画を見たら\n赤塚札を15枚\n獲得できるよ") expected[1] += 15;
		else { Assert.Equal("動画を見たら\n松を3個\n獲得できるよ", message); expected[2] += 3; }

		var from = SdkCalls.Recorded.Count;
		// The true argument answers yes; the second of waiting lets the video call and the reward
		// land before the wallet is read.
		Do("click DialogUI.OnClickedAnyButton true", "wait 1");
		Assert.Contains("Chartboost.showRewardedVideo Default", CallsSince(from));
		Assert.Equal(expected, Wallet());
		Assert.Null(Find<DialogUI>());
		Assert.Null(Find<RewardBrotherUI>());

		// The countdown starts again; when it ends in the work room he waits for the living room.
		Do("flick -300", "wait 181");
		Assert.False(RoomsController.InLivingRoom);
		Assert.Null(Find<RewardBrotherUI>());
		Do("flick 300", "wait 1");
		Assert.NotNull(Find<RewardBrotherUI>());
		// A move to the work room sends him away.
		Do("flick -300", "wait 1");
		Assert.Null(Find<RewardBrotherUI>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NoSendsTheBrotherAwayEmptyHanded()
	{
		var brother = BrotherComes("Todomatsu");
		Assert.Equal("Osomatsu", brother.transform.Find("brother").GetComponent<Image>().sprite.name);
		var before = Wallet();
		var from = SdkCalls.Recorded.Count;
		Do("click DialogUI.OnClickedAnyButton false", "wait 1");
		Assert.Equal(before, Wallet());
		Assert.Empty(CallsSince(from).Where(c => c.StartsWith("Chartboost.show")));
		Assert.Null(Find<DialogUI>());
		Assert.Null(Find<RewardBrotherUI>());
		Assert.False(Linker.Get<DialogController>().DialogOn);
		Assert.Empty(Engine.Exceptions);
	}

	// A work left running that ended a minute ago: its completion dialog comes at the next start.
	[Theory]
	[InlineData(4, false, 20, 30)]
	[InlineData(5, true, 40, 60)]
	public void FromLevelFiveTheAdDoublesAFinishedWorksReward(int level, bool offered, int exp, int money)
	{
		Game.NewGameWith("Ichimatsu");
		var s = Game.Status;
		s.Level = level;
		s.RuningWork = GameModel.instance.AllWorkTypes.First(w => w.FetchWorkName() == "袋詰め");
		// The work started 60 s ago; Stop and Start save and reload, so the completion dialog is
		// the one raised at start.
		s.StartWorkTiming = DateTime.UtcNow.AddSeconds(-60);
		GameModel.Get<TutorialRecorder>().TutorialCompleted = true;
		Player.Stop();
		Player.Start(Player.Out);
		// From level 5 the loading page waits for the downloads; the login bonus comes before the work list.
		Do("wait 8", "tap", "wait 2", "click DialogUI.OnClickCloseDialog", "wait 0.2");
		var dialog = Find<DialogUI>();
		Assert.Equal("袋詰め", Text(dialog, "title"));
		// normalButtons holds the yes/no pair offering the ad; at level 4 it is hidden and the
		// click only closes.
		Assert.Equal(offered, dialog.transform.Find("normalButtons").gameObject.activeSelf);
		var expected = Wallet();
		expected[0] += exp;
		expected[1] += money;
		// With offered true the answer is yes and the reward doubles: 40 and 60 against the plain
		// 20 and 30.
		Do("click DialogUI.OnClickedAnyButton " + offered, "wait 1");
		Assert.Equal(expected, Wallet());
		Assert.Null(Find<DialogUI>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheNewsDialogShowsTheAdInTheWebView()
	{
		Game.NewGameWith("Osomatsu");
		var from = SdkCalls.Recorded.Count;
		Do("click RoomsController.OnClickNewsIcon", "wait 1");
		var dialog = Find<DialogUI>();
		Assert.Equal("NewsDialog(Clone)", dialog.name);
		// The dialog writes its page to tmp.html in persistentDataPath, and the web view loads
		// that file by a file URL.
		var page = Path.Combine(Application.persistentDataPath, "tmp.html");
		var html = File.ReadAllText(page);
		Assert.Contains("<a href=\"http://ad.example/news.html\">", html);
		Assert.Contains("<font color = \"white\">おしらせ：新しい服が近日登場！</font>", html);
		Assert.Contains("<img src=\"http://ad.example/banner.png\" width=100%>", html);
		var web = dialog.GetComponent<WebViewObject>();
		Assert.True(web.Visible);
		Assert.Equal("file://" + page, web.Url);
		// Half the room beside the news frame (canvas 640 x 1136 less 560 x 800), plus a tenth of the screen's
		// width at the sides, a quarter of its height on top and 150 below.
		var canvas = ((RectTransform)GameObject.Find("Canvas").transform).rect;
		var frame = ((RectTransform)dialog.transform.Find("NewsFrame")).rect;
		Assert.Equal((640f, 1136f, 560f, 800f), (canvas.width, canvas.height, frame.width, frame.height));
		// Traced: sides (640 - 560) / 2 + 64 = 104, top (1136 - 800) / 2 + 284 = 452, bottom 168 +
		// 150 = 318; a tenth of 640 and a quarter of 1136 mean the screen here is 640 x 1136.
		Assert.Contains("WebViewObject.SetMargins 104,452,104,318", CallsSince(from));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData("{\"banner\":{\"1\":{\"img\":\"http://x/a.png?a=1&b=2\",\"url\":\"http://x/?q=\\\"<'>\",\"text\":\"A&B <b>'\\\"</b>\"}}}", null)]
	[InlineData("{\"other\":{}}", " popup is null.")]
	[InlineData(null, "Fail Whale!\n404 Not Found")]
	public void TheNewsPageIsEscapedAndABadAnswerStops(string answer, string logged)
	{
		// A fresh servers folder holding only ad.example; with a null answer getad.php is not
		// written, giving the 404 case.
		var servers = Path.Combine(Path.GetTempPath(), "neet-servers-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(servers, "ad.example"));
		if (answer != null) File.WriteAllText(Path.Combine(servers, "ad.example", "getad.php"), answer);
		// The old setting is put back in finally so later tests read the shared servers folder.
		var was = Environment.GetEnvironmentVariable("GAME_SERVERS_DIR");
		string log;
		try
		{
			Game.NewGameWith("Osomatsu");
			// Set after NewGameWith, so the game starts on the usual servers and only the news
			// request sees this folder.
			Environment.SetEnvironmentVariable("GAME_SERVERS_DIR", servers);
			log = Logged(() => Do("click RoomsController.OnClickNewsIcon", "wait 1"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVERS_DIR", was);
		}
		var page = Path.Combine(Application.persistentDataPath, "tmp.html");
		var web = Find<DialogUI>().GetComponent<WebViewObject>();
		if (logged == null)
		{
			var html = File.ReadAllText(page);
			// The quote, ampersand, angle brackets and apostrophe each become an entity, in the
			// link, the text and the image source alike.
			Assert.Contains("<a href=\"http://x/?q=&quot;&lt;&#39;&gt;\">", html);
			Assert.Contains(">A&amp;B &lt;b&gt;&#39;&quot;&lt;/b&gt;</font>", html);
			Assert.Contains("<img src=\"http://x/a.png?a=1&amp;b=2\"", html);
			Assert.True(web.Visible);
		}
		else
		{
			// Log text is compared without carriage returns; on either bad answer the error is
			// logged, no page is written and no web view is added.
			Assert.Contains("[Error] " + logged, log.Replace("\r", ""));
			Assert.False(File.Exists(page));
			Assert.Null(web);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheCameraTakesAPictureToShareOnFacebookTwitterAndLine()
	{
		// Taken before NewGameWith so the Facebook init made during start is counted.
		var from = SdkCalls.Recorded.Count;
		Game.NewGameWith("Karamatsu");
		Assert.Contains("SPFacebook.Init", CallsSince(from));
		DialogUI Capture()
		{
			Do("click RoomsController.OnClickButton camera");
			var d = Find<DialogUI>();
			Assert.Equal("SnsDialog(Clone)", d.name);
			var picture = d.transform.Find("dialogSprite").GetComponent<Image>().sprite.texture;
			// The screenshot shown in the dialog has the screen's full size; from is moved up
			// afterwards so Shared sees only the share calls.
			Assert.Equal(new[] { Screen.width, Screen.height }, new[] { picture.width, picture.height });
			from = SdkCalls.Recorded.Count;
			return d;
		}
		string Shared(string to)
		{
			Do("click DialogUI.OnClickShareButton " + to, "wait 1");
			Assert.Null(Find<DialogUI>());
			var calls = CallsSince(from);
			// The last call after the click is the share itself, or "" when nothing was recorded.
			return calls.Length == 0 ? "" : calls[calls.Length - 1];
		}
		Capture();
		Assert.NotNull(Find<RoomsController>().GetComponent<ScreenCapture>());
		var share = Shared("Twitter");
		Assert.StartsWith("AndroidSocialGate.StartShareIntent", share);
		Assert.Contains("待っているぜ、カラ松ガールズ】", share);
		Assert.EndsWith("] twi", share);
		Capture();
		share = Shared("Line");
		Assert.StartsWith("AndroidSocialGate.StartShareIntent", share);
		Assert.EndsWith("] ", share);

		Capture();
		// Not logged in, the first Facebook share only asks for login with publish_actions and
		// posts once the login answer comes; a new capture then covers the logged-in path.
		if (!SPFacebook.Instance.IsLoggedIn)
		{
			Assert.Equal("SPFacebook.Login publish_actions", Shared("FaceBook"));
			Assert.True(SPFacebook.LoginPending);
			Do("answer fblogin true", "wait 1");
			Assert.StartsWith("SPFacebook.PostImage 【養うアプリ】【俺は多くは語らない。", SdkCalls.Recorded.Last());
			Capture();
		}
		Assert.StartsWith("SPFacebook.PostImage 【養うアプリ】【俺は多くは語らない。", Shared("FaceBook"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheRewardIsDrawnInOrderWithExperienceAsFallbackAndItsAmountFollowsTheLevel()
	{
		Game.NewSave();
		Game.Start("wait 1");
		var model = new RewardBrotherModel();
		// Both methods are private; Invoke runs them on a fresh model against the status of the
		// game just started.
		var draw = typeof(RewardBrotherModel).GetMethod("LotteryRewardType", Private);
		var amount = typeof(RewardBrotherModel).GetMethod("GetReward", Private);
		// Experience passes 59 in 100, then akatsuka 29 in 100 of the rest, then matsu 9 in 100, else experience:
		// 85.5 %, 11.9 %, 2.6 % of 4000 draws.
		var drawn = Enumerable.Range(0, 4000).Select(_ => (string)draw.Invoke(model, null)).GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());
		// The sorted keys show that all three kinds are drawn and no other.
		Assert.Equal(new[] { "松", "経験値", "赤塚札" }, drawn.Keys.OrderBy(k => k));
		// Expected counts are about 3420, 476 and 105 of 4000; the ranges leave room for chance.
		Assert.InRange(drawn["経験値"], 3300, 3540);
		Assert.InRange(drawn["赤塚札"], 380, 580);
		Assert.InRange(drawn["松"], 55, 160);

		// Experience and money follow the level (4 and 15 at level 3, 10 and 35 at level 7), matsu
		// stays 3, and an unknown kind "?" gets the experience amount.
		foreach (var (level, exp, money) in new[] { (3, 4, 15), (7, 10, 35) })
		{
			Game.Status.Level = level;
			Assert.Equal(new[] { exp, money, 3, exp },
				new[] { "経験値", "赤塚札", "松", "?" }.Select(t => (int)amount.Invoke(model, new object[] { t })));
		}
	}
}
