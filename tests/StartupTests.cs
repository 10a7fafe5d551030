using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

// Start-up with the login gamble, character select (and reselect from the settings page), flicking between the rooms.
public class StartupTests
{
	static bool Active(object page, string field) { return Build.Get<GameObject>(page, field).activeSelf; }

	[Fact]
	public void AFreshStartGoesFromTheLogoThroughLoadingAndTitleToCharacterSelect()
	{
		Game.NewSave();
		Game.Start("wait 0.2");
		// Below level 5 the logo closes at once: the loading page is up, with a tip from the tips data.
		Assert.Null(Find<LogoPageController>());
		var loading = Find<LoadingPageController>();
		var tip = Build.Get<Text>(loading, "tipsText").text;
		Assert.Contains(tip, GameModel.TipsMessages);
		var text = Build.Get<Text>(loading, "loading");
		Assert.Equal("", text.text);

		Do("wait 3");
		Assert.Equal("Now Loading...", text.text);
		Assert.True(loading == null);
		Assert.NotNull(Find<TitleSceneController>());

		Do("tap", "wait 0.2");
		Assert.Null(Find<TitleSceneController>());
		var select = Find<CharacterSelectPageController>();
		Assert.False(Active(select, "returnArrow"));
		Assert.Null(Find<RoomsController>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ASavedCharacterGoesStraightToTheMainPageWithItsStatus()
	{
		Game.NewGameWith("Karamatsu");
		var status = Game.Status;
		status.Level = 6; status.VirtualMoney = 120; status.RealMoney = 7;
		Player.Stop();

		Player.Start(new StringWriter());
		Do("wait 0.5");
		// From level 5 the logo waits for the downloads.
		Assert.NotNull(Find<LogoPageController>());
		Do("wait 8", "tap", "wait 1");
		Assert.Null(Find<CharacterSelectPageController>());
		Assert.StartsWith("karamatsu_", MainSceneController.ShowingNeet.NeetSpriteName);
		var rooms = Find<RoomsController>();
		Assert.Equal(new[] { "6", "120", "7" }, new[] { "level", "money", "matsu" }.Select(f => Build.Get<Text>(rooms, f).text));
		Assert.Empty(Engine.Exceptions);
	}

	// On a saved game the login gamble comes first: closing its dialog takes 5 akatsuka below rank 6 (nothing when
	// there are none) and gives the level times 3 from rank 6; only then is the work list filled.
	[Theory]
	[InlineData(0, 7, "ギャンブルで赤塚札を5枚スってしまいました。。。", 2)]
	[InlineData(0, 0, "ギャンブルで赤塚札を5枚スってしまいました。。。", 0)]
	[InlineData(55, 7, "ギャンブルで赤塚札を12枚獲得しました", 19)]
	public void TheLoginGambleIsSettledWhenItsDialogClosesAndThenTheWorkListFills(int closeness, int money, string message, int after)
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose");
		Game.Status.GetNeet("Osomatsu").IncreaseCloseness(closeness);
		Game.Status.Level = 4;
		Game.Status.VirtualMoney = money;
		Restart("click RoomsController.ShowWorkList");
		Assert.Equal(message, Label(Find<DialogUI>(), "message"));
		Assert.Empty(Object.FindObjectsOfType<WorkUI>());

		Do("click WorkListPage.CloseList", "click DialogUI.OnClickCloseDialog", "wait 1", "click RoomsController.ShowWorkList");
		Assert.Equal(4, Object.FindObjectsOfType<WorkUI>().Length);
		Assert.Equal(after.ToString(), Label(Find<RoomsController>(), "money"));
		Do("pause");
		Assert.Matches("\"virtual_money\":" + after + "[,}]", SavedText());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnIconIsChosenOrClearedAndStartNeedsOne()
	{
		Game.NewSave();
		Game.Start("wait 5", "tap", "wait 1");
		var page = Find<CharacterSelectPageController>();
		var frames = Build.Get<List<GameObject>>(page, "iconFrames");
		bool[] Shown() { return frames.Select(f => f.activeSelf).ToArray(); }

		Do("click CharacterSelectPageController.OnStart");
		Assert.Null(Find<RoomsController>());

		Do("click CharacterSelectPageController.OnClickedIcon Karamatsu");
		Assert.Equal(new[] { false, true, false, false, false, false }, Shown());
		Do("click CharacterSelectPageController.OnClickedIcon Karamatsu");
		Assert.DoesNotContain(true, Shown());
		Do("click CharacterSelectPageController.OnStart");
		Assert.Null(Find<RoomsController>());
		Assert.Equal("null", Game.Status.SelectedNeetName);

		Do("click CharacterSelectPageController.OnClickedIcon Choromatsu", "click CharacterSelectPageController.OnClickedIcon Ichimatsu");
		Assert.Equal(new[] { false, false, false, true, false, false }, Shown());
		Do("click CharacterSelectPageController.OnStart");
		Assert.True(page == null);
		Assert.NotNull(Find<RoomsController>());
		Assert.StartsWith("ichimatsu_", MainSceneController.ShowingNeet.NeetSpriteName);
		Assert.Equal("Ichimatsu", Game.Status.SelectedNeetName);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ReselectFromTheSettingsPageRebuildsTheMainPageWithTheRunningWork()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "flick -150", "wait 1", "click RoomsController.ShowWorkList",
			"click WorkUI.OnClick", "click DialogUI.OnClickedAnyButton true", "wait 0.5", "flick 150", "wait 1");
		Assert.NotNull(WorksController.runningWork.Value);
		var old = Find<RoomsController>();

		Do("click RoomsController.OnClickSettingIcon", "click SettingPageController.OnClickSelectCharacterButton");
		var select = Find<CharacterSelectPageController>();
		Assert.True(Active(select, "returnArrow"));
		// The return arrow closes the select page and leaves the rest as it was.
		Do("click CharacterSelectPageController.CloseCharacterSelect");
		Assert.True(select == null);
		Assert.Same(old, Find<RoomsController>());

		Do("click SettingPageController.OnClickSelectCharacterButton", "click CharacterSelectPageController.OnClickedIcon Todomatsu");
		Do("click CharacterSelectPageController.OnStart", "wait 0.2");
		var rooms = Find<RoomsController>();
		Assert.True(old == null);
		Assert.NotNull(rooms);
		Assert.Null(Find<SettingPageController>());
		Assert.Null(Find<CharacterSelectPageController>());
		Assert.StartsWith("todomatsu_", MainSceneController.ShowingNeet.NeetSpriteName);
		Assert.Equal("Todomatsu", Game.Status.SelectedNeetName);
		// The running work's timer and item are shown in the new rooms, not in the old ones.
		Assert.Equal(1, rooms.TimerBox.childCount);
		Assert.Equal(1, rooms.WorkingItemPos.childCount);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFlickMovesBetweenTheRoomsOnlyWhenItMay()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "wait 0.5");
		var rooms = Find<RoomsController>();
		var move = rooms.MoveObject;
		string[] Icons() { return new[] { "workRoomicons", "cameraicon", "leftArrow", "rightArrow" }.Where(f => Active(rooms, f)).ToArray(); }
		Assert.Equal(new[] { "cameraicon", "rightArrow" }, Icons());

		// Toward no room, or a move of 100 pixels or less: nothing moves.
		Do("flick 150", "wait 1", "flick -100", "wait 1");
		Assert.True(RoomsController.InLivingRoom);
		Assert.Equal(0f, move.localPosition.x);

		Do("flick -150");
		Assert.Empty(Icons());
		// While moving, another flick is ignored.
		Do("flick 150", "wait 1");
		Assert.False(RoomsController.InLivingRoom);
		Assert.Equal(-Screen.width, move.localPosition.x, 1);
		Assert.Equal(new[] { "workRoomicons", "leftArrow" }, Icons());
		Do("flick -150", "wait 1");
		Assert.False(RoomsController.InLivingRoom);

		// Back in the living room the character draws a new pose.
		var image = Build.Get<Image>(MainSceneController.ShowingNeet, "neetImage");
		image.sprite = null;
		Do("flick 150");
		Assert.Empty(Icons());
		Do("wait 1");
		Assert.True(RoomsController.InLivingRoom);
		Assert.Equal(0f, move.localPosition.x, 1);
		Assert.Equal(new[] { "cameraicon", "rightArrow" }, Icons());
		Assert.StartsWith("osomatsu_", image.sprite.name);

		// While a dialog is open (the screenshot's), a flick does nothing.
		Do("click RoomsController.OnClickButton camera", "wait 0.5");
		Assert.True(Find<DialogController>().DialogOn);
		Do("flick -150", "wait 1");
		Assert.True(RoomsController.InLivingRoom);
		Assert.Equal(0f, move.localPosition.x, 1);
		Assert.Empty(Engine.Exceptions);
	}
}
