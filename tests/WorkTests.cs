/*
 * xUnit tests that drive the game through scripted actions and check its saved status, the static
 * state of WorksController and the on-screen labels. The tests cover starting, resuming and
 * completing work, unlocking work, the drink button, levelling up with its review prompt, the
 * level cap, one-shot multipliers and the money text animation. Each test begins a new game with
 * its own character, then mixes actions and waits with direct changes to `Game.Status`. Most tests
 * end by requiring `Engine.Exceptions` to be empty.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class WorkTests
{
	/// <summary>
	/// Reads the child's own `activeSelf`, so an inactive parent doesn't matter, and a missing
	/// child counts as inactive.
	/// </summary>
	static bool Active(Component c, string child) { var t = c.transform.Find(child); return t != null && t.gameObject.activeSelf; }

	/// <summary>Moves the saved start of the running work back so that it ends within a moment of real time.</summary>
	static void EndsSoon(double left) { Game.Status.StartWorkTiming = DateTime.UtcNow.AddSeconds(left - 10); }

	/// <summary>
	/// Polls up to 40 times at 50 ms each, about two seconds, stepping the player until a
	/// `DialogUI` with a `reward_EXP` child appears. It returns quietly on timeout and leaves the
	/// failure to the next assertion.
	/// </summary>
	static void UntilCompleted()
	{
		for (int i = 0; i < 40 && Find<DialogUI>()?.transform.Find("reward_EXP") == null; i++) { Thread.Sleep(50); Player.Step(); }
	}

	[Fact]
	public void ListConfirmTimerAndResumedWorkPaysWithTheDrinkBonus()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "click RoomsController.ShowWorkList", "wait 0.2");
		var list = Find<WorkListPage>();
		// The assertions below rely on this array's order matching the list order: index 0 is
		// `袋詰め` and `WorkUI#2` is the locked `シール貼り`.
		var works = UnityEngine.Object.FindObjectsOfType<WorkUI>();
		Assert.Equal(new[] { "袋詰め", "シール貼り", "造花作り", "あて名書き" }, works.Select(w => Label(w, "workName")));
		Assert.Equal(new[] { false, true, true, true }, works.Select(w => Active(w, "lockCover")));
		Assert.Equal(new[] { "0", "0", "0" }, new[] { "drinkCountText", "akatsukasatsuText", "matsuText" }.Select(n => Label(list, n)));

		// A locked work out of reach: the dialog offers only closing.
		Do("click WorkUI#2.OnClick");
		var dialog = Find<DialogUI>();
		Assert.False(Active(dialog, "normalButtons"));
		Assert.True(Active(dialog, "onlyNoButton"));
		Do("click DialogUI.OnClickCloseDialog", "click WorkUI#1.OnClick");
		Assert.Equal("袋詰め", Label(Find<DialogUI>(), "title"));
		Do("click DialogUI.OnClickedAnyButton true", "wait 0.2");
		Assert.Null(Find<WorkListPage>());
		Assert.Equal("bag_working", Find<RoomsController>().WorkingItemPos.GetChild(0).GetComponent<Image>().sprite.name);
		var timer = Find<TimerUI>();
		// The label has a fixed width and zero padding, so ordinal comparison works as numeric
		// comparison. About 1.1 s into a 10-second work it must show `00:00:09` or less.
		Thread.Sleep(1100);
		Player.Step();
		Assert.True(string.CompareOrdinal(Label(timer, "timeLabel"), "00:00:09") <= 0, Label(timer, "timeLabel"));

		// Quit while it runs; the next start resumes it from the saved start time.
		EndsSoon(0.6);
		// The drink is set before the restart so that the resumed work pays with it. Afterwards
		// `DrinkCount` must be back to 0.
		Game.Status.DrinkCount = 1;
		Restart("click DialogUI.OnClickCloseDialog");
		Assert.Equal("袋詰め", WorksController.runningWork.Value.WorkType.FetchWorkName());
		Assert.NotNull(Find<TimerUI>());
		UntilCompleted();
		Assert.Equal("+20", Label(Find<DialogUI>(), "reward_EXP"));
		Do("click DialogUI.OnClickedAnyButton false", "wait 1");
		var s = Game.Status;
		// The credited exp is 30 although the dialog showed `+20`. The running work must also be
		// cleared from the status.
		Assert.Equal(new object[] { 30, 45, 0, null }, new object[] { s.TotalExp, s.VirtualMoney, s.DrinkCount, s.RuningWork });
		Assert.Null(Find<TimerUI>());
		Assert.Equal(0, Find<RoomsController>().WorkingItemPos.childCount);
		Assert.Null(Find<DialogUI>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CompletionWaitsForOpenDialogsAndAnotherWorkCollectsTheFinishedOne()
	{
		Game.NewGameWith("Choromatsu", "click TutorialUI.OnClickClose");
		// Saving a running work with a start 8.5 s in the past means the 10-second work ends 1.5 s
		// after the restart.
		Game.Status.RuningWork = GameModel.instance.AllWorkTypes[0];
		EndsSoon(1.5);
		Restart("click DialogUI.OnClickCloseDialog");
		Do("click RoomsController.ShowWorkList", "click WorkUI#2.OnClick");
		// The sleep passes the end time while the locked-work dialog is still open.
		Thread.Sleep(1600);
		Do("wait 0.3");
		// The completion dialog has not replaced the open dialog. The reward appears only after
		// that dialog is closed.
		Assert.Equal("シール貼り", Label(Find<DialogUI>(), "title"));
		Do("click DialogUI.OnClickCloseDialog", "wait 0.1");
		Assert.Equal("+30", Label(Find<DialogUI>(), "reward_Money"));
		// Stays true while the finished work's reward waits uncollected.
		Assert.True(WorksController.canCollectReward);

		// Another start while the reward waits collects it first, then asks to confirm.
		Do("click WorkUI#1.OnClick", "wait 1");
		Assert.Equal(30, Game.Status.VirtualMoney);
		Assert.False(WorksController.canCollectReward);
		// The confirm dialog shows the 10-second duration as 10/60 minutes, printed at full double
		// precision.
		Assert.Equal("所要時間:0.16666666666666666分", Label(Find<DialogUI>(), "work_time"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UnlockNeedsAllThreeThresholdsAndPaysWhenAllAreMet()
	{
		Game.NewGameWith("Karamatsu", "click TutorialUI.OnClickClose");
		var s = Game.Status;
		var flowers = GameModel.instance.AllWorkTypes[2]; // Lv 3, matsu 5, aka 100
		// Each row lowers exactly one threshold by one. Only the last row meets all three, so only
		// it unlocks.
		foreach (var (lv, matsu, aka, ok) in new[] { (2, 5, 100, false), (3, 4, 100, false), (3, 5, 99, false), (3, 5, 100, true) })
		{
			s.Level = lv; s.RealMoney = matsu; s.VirtualMoney = aka;
			Assert.Equal(ok, flowers.TryUnlockWork());
		}
		// The test sets 7 and 130 before paying through the UI, so 7−5=2 and 130−100=30 remain.
		s.RealMoney = 7; s.VirtualMoney = 130;
		Do("click RoomsController.ShowWorkList", "click WorkUI#3.OnClick");
		Assert.True(Active(Find<DialogUI>(), "normalButtons"));
		Do("click DialogUI.OnClickedAnyButton true", "wait 1");
		Assert.Equal(new[] { 2, 30 }, new[] { s.RealMoney, s.VirtualMoney });
		Assert.Contains("造花作り", GameModel.Get<UnlockRecorder>().UnlockedWorks);
		var ui = UnityEngine.Object.FindObjectsOfType<WorkUI>()[2];
		Assert.False(Active(ui, "lockCover"));
		// A successful unlock adds a `TweenAnimationConsole` to the card.
		Assert.NotNull(ui.GetComponent<TweenAnimationConsole>());
		Assert.Equal("30", Label(Find<WorkListPage>(), "akatsukasatsuText"));

		// An unlocked work is kept on the next start.
		Restart("click DialogUI.OnClickCloseDialog");
		Do("click RoomsController.ShowWorkList");
		Assert.False(Active(UnityEngine.Object.FindObjectsOfType<WorkUI>()[2], "lockCover"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DopingButtonOffersTheShopOnlyWithoutDrinks()
	{
		Game.NewGameWith("Ichimatsu", "click TutorialUI.OnClickClose", "click RoomsController.ShowWorkList");
		Game.Status.DrinkCount = 1;
		// While a drink is held, the button opens no dialog.
		Do("click WorkListPage.OnClickDropingButton");
		Assert.Null(Find<DialogUI>());
		Game.Status.DrinkCount = 0;
		Do("click WorkListPage.OnClickDropingButton", "click DialogUI.OnClickedAnyButton true", "wait 0.2");
		Assert.NotNull(Find<ShopPageController>());
		Assert.Null(Find<WorkListPage>());
		Assert.Null(Find<DialogUI>());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The full bar is 400 wide, as the level-cap test shows.
	/// </summary>
	static float BarWidth() { return ((RectTransform)Find<RoomsController>().ExpBar.transform.Find("targetImage")).sizeDelta.x; }

	[Theory]
	[InlineData("RATED", 1)]
	[InlineData("REMIND", 0)]
	[InlineData("DECLINED", 2)]
	public void FullBarRaisesTheLevelAndEveryFifthAsksForAReview(string answer, int flag)
	{
		Game.NewGameWith("Todomatsu", "click TutorialUI.OnClickClose");
		var s = Game.Status;
		s.Level = 4;
		GameModel.instance.AddExp(39);
		Do("wait 3");
		Assert.Equal(4, s.Level);
		// At level 4, 39 exp doesn't raise the level. The bar shows 39/40 of 400, which is 390.
		Assert.Equal(400 * 39 / 40f, BarWidth(), 0);
		GameModel.instance.AddExp(1);
		Do("wait 1");
		// The 40th point raises the level to 5, resets `CacheExp` and empties the bar. Level 5
		// queues the review prompt.
		Assert.Equal(new object[] { 5, 0, "5" }, new object[] { s.Level, s.CacheExp, Label(Find<RoomsController>(), "level") });
		Assert.Equal(0, BarWidth());
		Assert.NotNull(AndroidRateUsPopUp.Pending);
		Do("answer rateus " + answer, "wait 0.1");
		// `RATED` maps to flag 1, `REMIND` to 0 and `DECLINED` to 2.
		Assert.Equal(flag, s.ReviewFlag);

		// At level 10 the prompt comes again only while the flag is 0.
		s.Level = 9;
		GameModel.instance.AddExp(90);
		Do("wait 4");
		Assert.Equal(10, s.Level);
		// Only a `REMIND` answer, which leaves the flag at 0, brings the prompt back at level 10.
		Assert.Equal(flag == 0, AndroidRateUsPopUp.Pending != null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelStopsAt66()
	{
		Game.NewGameWith("Juushimatsu", "click TutorialUI.OnClickClose");
		var s = Game.Status;
		s.Level = 65;
		GameModel.instance.AddExp(700);
		Do("wait 4");
		// Adding 700 at level 65 stops at 66, with `CacheExp` 650 and the bar full at 400.
		Assert.Equal(new[] { 66, 650, 700 }, new[] { s.Level, s.CacheExp, s.TotalExp });
		Assert.Equal(400, BarWidth());
		GameModel.instance.AddExp(700);
		Do("wait 4");
		// At the cap, further exp is not added at all, so `TotalExp` stays 700.
		Assert.Equal(new[] { 66, 650, 700 }, new[] { s.Level, s.CacheExp, s.TotalExp });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MultipliersApplyToOneGainOnly()
	{
		Game.NewGameWith("Osomatsu");
		var s = Game.Status;
		s.Level = 10;
		s.AddMoneyMultipe = 1.5f; s.AddExpMultipe = 3f;
		GameModel.instance.AddVirtualMoney(15);
		GameModel.instance.AddExp(7);
		// 15×1.5=22.5 is stored as 22, and 7×3=21.
		Assert.Equal(new[] { 22, 21 }, new[] { s.VirtualMoney, s.TotalExp });
		GameModel.instance.AddVirtualMoney(15);
		GameModel.instance.AddExp(7);
		// The second gains add plain 15 and 7, so both multipliers applied once only.
		Assert.Equal(new[] { 37, 28 }, new[] { s.VirtualMoney, s.TotalExp });
	}

	[Theory]
	[InlineData(100, 25, "125")]
	[InlineData(100, 20, "120")]
	[InlineData(100, 7, "107")]
	[InlineData(100, -25, "75")]
	[InlineData(100, -3, "97")]
	[InlineData(10, -25, "0")]
	public void MoneyTextAnimationsEndOnTheNewValue(int from, int add, string shown)
	{
		Game.NewGameWith("Osomatsu");
		Find<RoomsController>().UpdateMoneyText(from, add);
		Do("wait 1");
		// The animation must end on from+add, and a negative result shows 0: 10−25 gives "0".
		Assert.Equal(shown, Label(Find<RoomsController>(), "money"));
	}
}
