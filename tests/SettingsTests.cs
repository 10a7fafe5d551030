/*
 * Covers the settings page and what it controls: the sound toggles and which sounds play, flags
 * kept across a restart, the help mail and app list links, the tutorial's paging and its saved
 * close, and the reminders scheduled on pause and quit.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class SettingsTests
{
	static bool On(string name) { return GameObject.Find(name) != null; }

	/// <summary>The sounds now under the AudioPlayerConsole (clone names).</summary>
	static string[] Sounds()
	{
		// Only active children whose AudioSource is playing count, so a finished effect disappears
		// from the list.
		return UnityEngine.Object.FindObjectOfType<AudioPlayerConsole>().transform.Cast<Transform>()
			.Where(t => t.gameObject.activeSelf && t.GetComponent<AudioSource>().isPlaying).Select(t => t.name).ToArray();
	}

	[Fact]
	public void SettingsToggleSoundKeepTheFlagsAndOpenHelpAndAppList()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "wait 0.6");
		Do("click RoomsController.OnClickSettingIcon");
		// Opening the settings plays only its own BGM.
		Assert.Equal(new[] { "OtherBGM(Clone)" }, Sounds());
		Do("click SettingPageController.OnClickAudioSettingPage true");
		Assert.True(On("bgmSetting") && !On("mainButtons") && On("bgmOnButton") && On("seOnButton"));
		Assert.Contains("ButtonSE(Clone)", Sounds());
		// An effect removes itself after its clip's length (0.5 s).
		Do("wait 0.6");
		Assert.Equal(new[] { "OtherBGM(Clone)" }, Sounds());

		// One click with true and one with false turn both the BGM and the effects off.
		Do("click SettingPageController.OnClickAudioSetting true", "click SettingPageController.OnClickAudioSetting false", "wait 0.6");
		Assert.True(On("bgmOffButton") && !On("bgmOnButton") && On("seOffButton") && !On("seOnButton"));
		Assert.Empty(Sounds());
		// Effects are skipped while off, and so is the BGM of a page.
		Do("click SettingPageController.OnClickAudioSettingPage false", "click SettingPageController.OnClickHelpButton",
			"click SettingPageController.OnClickAppList", "click SettingPageController.CloseSettingPage");
		Assert.Empty(Sounds());
		Assert.False(On("SettingPage(Clone)"));
		// The last two opened URLs are the help mail and the app list, in that order.
		var urls = Application.OpenedURLs.TakeLast(2).ToArray();
		Assert.StartsWith("mailto:support@inquiry.example?subject=", urls[0]);
		// The mail carries the device model and the operating system, escaped as URI data.
		Assert.Contains(Uri.EscapeDataString(SystemInfo.deviceModel + "\n" + SystemInfo.operatingSystem + "\n"), urls[0]);
		Assert.Equal("http://sample-app.example/apps.html", urls[1]);

		// Restart keeps the save, so both flags come back set and nothing plays.
		Restart();
		Assert.True(Game.Status.BGMOff && Game.Status.SEOff);
		Assert.Empty(Sounds());
		Do("click RoomsController.OnClickSettingIcon", "click SettingPageController.OnClickAudioSettingPage true");
		Assert.True(On("bgmOffButton") && On("seOffButton"));
		Do("click SettingPageController.OnClickAudioSetting false", "click SettingPageController.OnClickAudioSetting true", "wait 0.6");
		Assert.True(On("bgmOnButton") && On("seOnButton"));
		// Turned back on, the BGM of the main page plays rather than that of the settings.
		Assert.Equal(new[] { "MainBGM(Clone)" }, Sounds());
		Do("click SettingPageController.CloseSettingPage", "wait 0.1");
		// Sorted, so the order in which the two sounds started does not matter.
		Assert.Equal(new[] { "CloseSE(Clone)", "MainBGM(Clone)" }, Sounds().OrderBy(n => n));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TutorialTurnsAPagePerTapAfterOneSecondAndClosingIsSaved()
	{
		Game.NewSave();
		Game.Start("wait 5", "tap", "wait 1", "click CharacterSelectPageController.OnClickedIcon Osomatsu",
			"click CharacterSelectPageController.OnStart", "wait 0.3", "tap", "wait 0.3");
		var move = GameObject.Find("moveObject").transform;
		Assert.True(On("Page1") && On("arrow"));
		for (int page = 2; page <= 5; page++)
		{
			Do("wait 0.5", "tap", "wait 0.3");
			Assert.True(On("Page" + page) && !On("Page" + (page - 1)));
			// moveObject slides one screen's width left per page: page 5 sits at -4 *
			// Screen.width.
			Assert.Equal(-(page - 1) * Screen.width, move.localPosition.x, 1);
		}
		Assert.False(On("arrow"));
		// No turn past the last page, and a flick leaves the rooms alone while the tutorial is open.
		Do("tap", "wait 0.3", "flick -300", "wait 1");
		Assert.True(On("Page5"));
		Assert.Equal(-4 * Screen.width, move.localPosition.x, 1);
		Assert.True(RoomsController.InLivingRoom);

		Do("click TutorialUI.OnClickClose", "click DialogUI.OnClickCloseDialog", "wait 0.1");
		Assert.False(On("Tutorial(Clone)"));
		Assert.True(GameModel.Get<TutorialRecorder>().TutorialCompleted);
		Do("flick -300", "wait 1");
		Assert.False(RoomsController.InLivingRoom);

		Restart();
		Assert.True(On("MainPage(Clone)"));
		Assert.False(On("Tutorial(Clone)"));
		Assert.True(MainSceneController.CanFlick);

		// Again from the settings page.
		Do("click RoomsController.OnClickSettingIcon", "click SettingPageController.OnClickTutorialButton", "wait 0.1");
		Assert.True(On("Tutorial(Clone)") && On("Page1"));
		Assert.Empty(Engine.Exceptions);
	}

	static string Reminders(string log)
	{
		// Keeps only the part of each log line from LogOnly on, dropping any prefix.
		return string.Join("\n", log.Split('\n').Where(l => l.Contains("LogOnly")).Select(l => l.Substring(l.IndexOf("LogOnly"))));
	}

	[Fact]
	public void PauseAndQuitScheduleTheRemindersAndResumeCancelsThem()
	{
		Game.NewGameWith("Karamatsu");
		// This host is an editor, where the reminders are only logged and no device plug-in is called.
		var expected = PushMessage.ReadDefinitions().Select(d => "LogOnlyNotification Schedule: delaySeconds=" + d.delaySeconds + " message=" + d.message).ToArray();
		// One, three and seven days: 86400 s is a day.
		Assert.Equal(new[] { 86400, 259200, 604800 }, PushMessage.ReadDefinitions().Select(d => d.delaySeconds));
		// Cleared first, so the final check sees only what pause, resume and quit left behind.
		AndroidNotificationManager.Scheduled.Clear();
		const string cancel = "LogOnlyNotification Cancel all notifications";
		// Those of an earlier pause are cancelled first.
		var scheduled = cancel + "\n" + string.Join("\n", expected);
		// A pause cancels, then schedules each reminder; a resume only cancels; a quit does the
		// same as a pause.
		Assert.Equal(scheduled, Reminders(Logged(() => Do("pause"))));
		Assert.Equal(cancel, Reminders(Logged(() => Do("resume"))));
		Assert.Equal(scheduled, Reminders(Logged(Player.Stop)));
		Assert.Empty(AndroidNotificationManager.Scheduled);
		Assert.Empty(Engine.Exceptions);
	}
}
