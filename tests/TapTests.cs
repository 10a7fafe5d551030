/*
 * Drives the living room through script taps and flicks, and checks what the character model and
 * room show: the tap sound and bounce, closeness and rank with their comments and marks, the
 * bubble's kind, place and columns, and coin drop and collection. The later tests build NeetType
 * and ItemType objects straight from hashtables and call their methods to pin down the rank
 * thresholds, the comment rules, the mark rule and the unlock order. Every test starts a new game,
 * and the helpers look the room objects up again on each read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Tapping the character and the coins, and the rules they rest on.
public class TapTests
{
	/// <summary>
	/// Marks are spawned under the room's moving container, so counting its children counts the
	/// live marks.
	/// </summary>
	static Transform Room { get { return Object.FindObjectOfType<RoomsController>().MoveObject; } }
	/// <summary>
	/// Counts direct children only, matched by exact name such as "Star(Clone)".
	/// </summary>
	static int Count(Transform parent, string name) { return parent.Cast<Transform>().Count(t => t.name == name); }
	/// <summary>
	/// Each playing tap sound is a child of the audio console, so this counts the sounds not yet
	/// finished.
	/// </summary>
	static int TapSounds() { return Count(Object.FindObjectOfType<AudioPlayerConsole>().transform, "NeetTapSE(Clone)"); }
	/// <summary>
	/// Null while no bubble is open. Checks use == null, which Unity overrides to be true for
	/// destroyed objects.
	/// </summary>
	static FukidashiUI Bubble { get { return Object.FindObjectOfType<RoomsController>().FukidashiBox.GetComponentInChildren<FukidashiUI>(); } }
	/// <summary>
	/// Leaves out the text named "message". The rest are one-character texts in order, and joining
	/// them rebuilds the comment.
	/// </summary>
	static string[] BubbleTexts(FukidashiUI b) { return b.GetComponentsInChildren<Text>().Where(t => t.name != "message").Select(t => t.text).ToArray(); }

	[Fact]
	public void TapsRaiseClosenessToARankUpWithCommentMarksAndUnlocksInTheSave()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "wait 1");
		var neet = MainSceneController.ShowingNeet;
		var oso = Game.Status.GetNeet("Osomatsu");

		// The tap sound and bounce; a tap while the bounce plays gets neither.
		Player.Execute("click NeetUI.OnClick");
		Assert.Equal(1, TapSounds());
		Player.Execute("wait 0.3");
		Player.Execute("click NeetUI.OnClick");
		// A tap at 0.3 s, while the bounce plays, adds no second sound.
		Assert.Equal(1, TapSounds());
		Assert.True(neet.transform.localScale.x > 1.94f, "the bounce started again from 1.93");
		Player.Execute("wait 0.5");
		// By 0.8 s in total the bounce has settled at scale 2 and the sound object is gone.
		Assert.Equal(2f, neet.transform.localScale.x, 3);
		Assert.Equal(0, TapSounds());
		Player.Execute("click NeetUI.OnClick");
		Assert.Equal(1, TapSounds());

		// A tap does not always raise closeness, so taps repeat, up to 300, until closeness
		// reaches 3, the rank-2 threshold.
		for (int i = 0; i < 300 && oso.Closeness < 3; i++) Player.Execute("click NeetUI.OnClick");
		Assert.Equal(3, oso.Closeness);
		Assert.Equal(2, oso.Rank);
		// The rank-up comment in the standing bubble (the first pose stands), one text a character.
		var bubble = Bubble;
		Assert.Equal("StandFukidashi(Clone)", bubble.name);
		Assert.Equal(new Vector3(-130, 330, 0), bubble.transform.localPosition);
		Assert.Equal(GameModel.rankUpCommentTable["O02"], string.Concat(BubbleTexts(bubble)));
		// Marks float up from the character's parent at closeness 3, and go when their move ends.
		var marks = Count(Room, "Star(Clone)") + Count(Room, "Heart(Clone)");
		Assert.InRange(marks, 3, 4);
		// Rank 2 opens 座り, which chains 寝そべり (its own key wants closeness 6).
		Assert.Equal(1, Game.Status.GetHavingItemNum(0x20103));
		Assert.Equal(1, Game.Status.GetHavingItemNum(0x20104));

		// A tap during the opening tween does not close the bubble. After 1.2 s the tween and the
		// marks are done, and the next tap closes it.
		Player.Execute("click FukidashiUI.OnClickFukidashiUI");
		Assert.True(Bubble != null, "the bubble closed before its opening tween ended");
		Player.Execute("wait 1.2");
		Assert.Equal(0, Count(Room, "Star(Clone)") + Count(Room, "Heart(Clone)"));
		Player.Execute("click FukidashiUI.OnClickFukidashiUI");
		Assert.True(Bubble == null);

		Player.Execute("pause");
		var text = Game.SavedText();
		var status = (IDictionary)((IDictionary)((IDictionary)MiniJSON.Json.Deserialize(text))["data"])["status"];
		// The save is read at data.status.itemIDList. Convert.ToInt32 turns the parsed numbers
		// into ints for the comparison.
		var ids = ((IList)status["itemIDList"]).Cast<object>().Select(System.Convert.ToInt32).ToList();
		Assert.Contains(0x20103, ids);
		Assert.Contains(0x20104, ids);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheBubbleFollowsThePoseAndFillsItsColumns()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "wait 1");
		Game.Status.AddItem(0x20103, 1);
		Game.Status.AddItem(0x20104, 1);
		var oso = Game.Status.GetNeet("Osomatsu");
		// Maps the pose code in the sprite name to the bubble prefab's name and local position.
		var expected = new Dictionary<string, (string, Vector3)> {
			{ "_p01", ("StandFukidashi(Clone)", new Vector3(-130, 330, 0)) },
			{ "_p04", ("SitFukidashi(Clone)", new Vector3(-150, 250, 0)) },
			{ "_p05", ("SleepFukidashi(Clone)", new Vector3(-100, 150, 0)) } };
		var seen = new HashSet<string>();
		const string message = "あいうえおかきくけこさしすせそ";
		// A round trip to the next room draws a new pose. Up to 80 trips run until all three poses
		// are seen, and poses already checked are skipped.
		for (int i = 0; i < 80 && seen.Count < 3; i++)
		{
			Player.Execute("flick -300");
			Player.Execute("wait 0.7");
			Player.Execute("flick 300");
			Player.Execute("wait 0.7");
			var pose = expected.Keys.First(p => MainSceneController.ShowingNeet.NeetSpriteName.Contains(p));
			if (!seen.Add(pose)) continue;
			// 15 characters, so the columns hold 11 and 4.
			oso.SetFukidashiComent(message);
			Player.Execute("wait 0.1");
			var bubble = Bubble;
			Assert.Equal(expected[pose].Item1, bubble.name);
			Assert.Equal(expected[pose].Item2, bubble.transform.localPosition);
			// Eleven characters a column, then the next one.
			var columns = bubble.transform.Cast<Transform>().Where(t => t.name.StartsWith("Column")).Select(t => t.childCount).ToArray();
			Assert.Equal(new[] { 0, 11, 4, 0 }, columns);
			Assert.Equal(message, string.Concat(BubbleTexts(bubble)));
		}
		Assert.Equal(3, seen.Count);
		// A comment made outside the living room is dropped, not shown.
		Player.Execute("flick -300");
		Player.Execute("wait 0.7");
		oso.SetFukidashiComent(message);
		Player.Execute("wait 0.1");
		Assert.True(Bubble == null);
		// The dropped comment is not kept waiting for later either.
		Assert.Equal("", oso.GetAndClearComment());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ADroppedCoinIsCollectedByATapAfterLandingOrByItselfAfterThreeSeconds()
	{
		Game.NewGameWith("Osomatsu", "click TutorialUI.OnClickClose", "wait 1");
		var rooms = Object.FindObjectOfType<RoomsController>();
		var pool = rooms.CoinsPool;
		Assert.Equal("0", Game.Label(rooms, "money"));
		Player.Execute("click MainSceneController.DropItems");
		Assert.Equal(1, pool.childCount);
		// A tap before the coin lands does nothing: at 0.6 s it is still in the pool, resting
		// within the checked ranges.
		Player.Execute("click CoinUI.OnClickCoin");
		Player.Execute("wait 0.6");
		Assert.Equal(1, pool.childCount);
		var landed = pool.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D;
		Assert.InRange(landed.x, -100f, 100f);
		Assert.InRange(landed.y, -100f, -50f);
		// Once landed, a tap collects it and money rises from 0 to 1.
		Player.Execute("click CoinUI.OnClickCoin");
		Player.Execute("wait 0.6");
		Assert.Equal(0, pool.childCount);
		Assert.Equal("1", Game.Label(rooms, "money"));

		Player.Execute("click MainSceneController.DropItems");
		// An untouched coin starts its own collect at three seconds, so at 2.5 s it is still
		// there.
		Player.Execute("wait 2.5");
		Assert.Equal(1, pool.childCount);
		// A tap during the collect move that the timer started does not start it again.
		Player.Execute("wait 0.7");
		// At 3.2 s the timer's move is under way, so the tap is logged as refused. By 3.5 s the
		// coin is gone and money is 2.
		Assert.Contains("コインクリックできない", Game.Logged(() => Player.Execute("click CoinUI.OnClickCoin")));
		Player.Execute("wait 0.3");
		Assert.Equal(0, pool.childCount);
		Assert.Equal("2", Game.Label(rooms, "money"));
		Player.Execute("pause");
		Assert.Matches("\"virtual_money\":2[,}]", Game.SavedText());
		Assert.Empty(Engine.Exceptions);
	}

	static NeetType Neet(string name, double closeness)
	{
		// Builds a bare model with the given closeness and no game object, so rank and comment
		// rules can be checked directly.
		return new NeetType(new Hashtable { { "character_name", name }, { "closeness", closeness }, { "comment", null }, { "unlock_level", 1 }, { "cloth_item_id", null } });
	}

	[Fact]
	public void RankFollowsTheThresholdsAndARankUpLeavesItsComment()
	{
		Game.NewGameWith("Karamatsu");
		// Closeness 2 is rank 1, 3 is rank 2, 54 is rank 5 and 55 is rank 6. The success
		// probability falls from 50 to 40 at rank 6.
		Assert.Equal(1, Neet("Karamatsu", 2).Rank);
		Assert.Equal(2, Neet("Karamatsu", 3).Rank);
		Assert.Equal(5, Neet("Karamatsu", 54).Rank);
		Assert.Equal(50.0, Neet("Karamatsu", 54).CloseNessSuccessProbability);
		var top = Neet("Karamatsu", 55);
		Assert.Equal(6, top.Rank);
		Assert.Equal(40.0, top.CloseNessSuccessProbability);
		// Past the top rank, more closeness gives no rank and no comment.
		top.IncreaseCloseness(1000);
		Assert.Equal(6, top.Rank);
		Assert.Equal("", top.GetAndClearComment());
		// Thresholds that all can be reached: past the last one no rank is left to reach.
		var thresholds = GameModel.rankThresholdList;
		// Without the list's last entry every threshold is reachable; going from 54 to 1054 must
		// still stop at rank 6. The finally puts int.MaxValue back at the end.
		thresholds.RemoveAt(thresholds.Count - 1);
		try
		{
			var last = Neet("Karamatsu", 54);
			last.IncreaseCloseness(1000);
			Assert.Equal(6, last.Rank);
		}
		finally { thresholds.Add(int.MaxValue); }

		var k = Neet("Karamatsu", 9);
		// 9 to 10 crosses into rank 3, leaving that rank's comment.
		k.IncreaseCloseness(1);
		Assert.Equal(3, k.Rank);
		Assert.Equal(GameModel.rankUpCommentTable["K03"], k.GetAndClearComment());
		// Two thresholds at once: the comment of the last rank.
		var j = Neet("Juushimatsu", 2);
		// 2 to 20 crosses two thresholds, up to rank 4.
		j.IncreaseCloseness(18);
		Assert.Equal(4, j.Rank);
		Assert.Equal(GameModel.rankUpCommentTable["J04"], j.GetAndClearComment());

		// Every tenth tap draws a normal comment of the rank, unless one is waiting.
		var t = Neet("Todomatsu", 10);
		for (int i = 0; i < 9; i++) t.OnTapped();
		Assert.Equal("", t.GetAndClearComment());
		t.OnTapped();
		Assert.Contains(t.GetAndClearComment(), GameModel.normalCommentTable["T03"]);
		t.SetFukidashiComent("待ってる");
		for (int i = 0; i < 10; i++) t.OnTapped();
		Assert.Equal("待ってる", t.GetAndClearComment());
	}

	[Fact]
	public void AMarkComesOnlyWhenClosenessReachesAMultipleOfThree()
	{
		Game.NewGameWith("Ichimatsu");
		var model = MainSceneController.ShowingNeet.MyNeetModel;
		var neet = model.type;
		int marks = 0;
		// Up to 500 tries until closeness reaches 7. Each call raises it by one or leaves it, and
		// a mark comes only on a rise to a multiple of 3, so from 0 only 3 and 6 give one: two
		// marks.
		for (int i = 0; i < 500 && neet.Closeness < 7; i++)
		{
			var before = neet.Closeness;
			var mark = model.IncreaseCloseness();
			var raised = neet.Closeness == before + 1;
			Assert.True(raised || neet.Closeness == before);
			Assert.Equal(raised && neet.Closeness % 3 == 0 ? neet.popupMarkType : NeetType.PopupMark.Blank, mark);
			if (mark != NeetType.PopupMark.Blank) marks++;
		}
		Assert.Equal(2, marks);
		// A certain failure never raises closeness.
		neet.CloseNessSuccessProbability = 0;
		for (int i = 0; i < 30; i++) Assert.Equal(NeetType.PopupMark.Blank, model.IncreaseCloseness());
		Assert.Equal(7, neet.Closeness);
	}

	static ItemType Item(string id, int key, params int[] chain)
	{
		// The id string is read as hex, so "40110" becomes 0x40110, as the assertions show.
		return new ItemType(new Hashtable { { "id", id }, { "key", key }, { "nameJP", id }, { "pose_list", null }, { "unlock_items", chain.Select(c => (object)c).ToList() } });
	}

	[Fact]
	public void CheckUnlockOpensByKeyKindSkipsOwnedItemsAndFollowsChains()
	{
		Game.NewGameWith("Osomatsu");
		var s = Game.Status;
		// Osomatsu is at rank 1 and closeness 0. The chain comes first: what it grants is owned when reached.
		GameModel.itemList.AddRange(new[] {
			Item("40110", 0, 0x40112, 0x49999, 0x40114),
			Item("40111", 10001), Item("40112", 10002), Item("40113", 20000), Item("40114", 20001),
			Item("40115", 30000), Item("40116", 70000), Item("40117", 0) });
		s.AddItem(0x40117, 1);

		// 40110 opens first, with its chain granting 40112 and 40114 in order; 0x49999 matches no
		// item and is granted nothing. The scan then opens 40111 and 40113 and skips 40112 and
		// 40114 as owned. Keys 30000 and 70000 stay closed, and 40117 was already owned.
		var got = GameModel.CheckUnlock().Select(i => i.itemID).ToArray();
		Assert.Equal(new[] { 0x40110, 0x40112, 0x40114, 0x40111, 0x40113 }, got);
		foreach (var id in got) Assert.Equal(1, s.GetHavingItemNum(id));
		Assert.Equal(0, s.GetHavingItemNum(0x40115));
		Assert.Equal(0, s.GetHavingItemNum(0x40116));
		Assert.Equal(0, s.GetHavingItemNum(0x49999));
		Assert.Equal(1, s.GetHavingItemNum(0x40117));
		// A second call finds nothing left to open.
		Assert.Empty(GameModel.CheckUnlock());
		Assert.Empty(Engine.Exceptions);
	}
}
