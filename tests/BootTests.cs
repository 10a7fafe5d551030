/*
 * Checks the save cycle: quitting writes the status and recorders and the next start reads them
 * back, pausing also saves, the backup keeps the save before the last and stands in when the main
 * file is broken, and nothing is written before loading or while the storage is locked.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	static string SaveFile(string dir) { return Path.Combine(dir, "savedata.json"); }

	[Fact]
	public void QuitSavesAndTheNextStartRestores()
	{
		Game.NewGameWith("Choromatsu");
		var status = Game.Status;
		// An item the new game does not hold, so a count of 1 after restart can only come from the
		// save.
		var item = GameModel.itemList.First(i => status.GetHavingItemNum(i.itemID) == 0).itemID;
		var started = DateTime.Now.AddSeconds(-3);
		status.Level = 4; status.TotalExp = 123; status.VirtualMoney = 500; status.RealMoney = 30; status.DrinkCount = 2;
		status.AddExpMultipe = 1.5f; status.AddMoneyMultipe = 3f;
		status.AddItem(item, 1);
		status.RuningWork = GameModel.instance.AllWorkTypes[0];
		status.StartWorkTiming = started;
		GameModel.Get<TutorialRecorder>().TutorialCompleted = true;
		GameModel.Get<UnlockRecorder>().AddUnlockWork("シール貼り");
		// Stop quits, and quitting saves.
		Player.Stop();

		Player.Start(new StringWriter());
		// Read from GameModel again after the start, not from the object held before it.
		status = Game.Status;
		Assert.Equal(new object[] { 4, 123, 500, 30, 2, "Choromatsu", 1 },
			new object[] { status.Level, status.TotalExp, status.VirtualMoney, status.RealMoney, status.DrinkCount, status.SelectedNeetName, status.GetHavingItemNum(item) });
		Assert.Equal(new[] { 1.5f, 3f }, new[] { status.AddExpMultipe, status.AddMoneyMultipe });
		Assert.Equal("袋詰め", status.RuningWork.FetchWorkName());
		Assert.Equal(started, status.StartWorkTiming);
		Assert.True(GameModel.Get<TutorialRecorder>().TutorialCompleted);
		Assert.Contains("シール貼り", GameModel.Get<UnlockRecorder>().UnlockedWorks);
		Game.Do("wait 5", "tap", "wait 1");
		Assert.Contains("RoomsController", Capture(Player.Show));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Sends Player's output to a fresh writer for the action, puts the old writer back even on
	/// failure and returns what was written.
	/// </summary>
	static string Capture(Action show)
	{
		var was = Player.Out;
		var output = new StringWriter();
		Player.Out = output;
		try { show(); } finally { Player.Out = was; }
		return output.ToString();
	}

	[Fact]
	public void PauseSavesAndABrokenSaveFallsBackToTheBackup()
	{
		var dir = Game.NewSave();
		Game.Start("wait 1");
		Game.Status.Level = 7;
		Player.Execute("pause");
		Player.Execute("resume");
		Assert.True(File.Exists(SaveFile(dir)));
		Game.Status.Level = 9;
		Player.Stop();
		// The backup holds the save before the last one.
		Assert.Contains("\"level\":7", File.ReadAllText(Path.Combine(dir, "savedata_backup.json")));

		// With the main file broken, Start reads level 7 from the backup.
		File.WriteAllText(SaveFile(dir), "{broken");
		Player.Start(new StringWriter());
		Assert.Equal(7, Game.Status.Level);

		// A broken file is not copied over the good backup.
		Game.Status.Level = 8;
		Player.Stop();
		Player.Start(new StringWriter());
		Assert.Equal(8, Game.Status.Level);
		Assert.Contains("\"level\":7", File.ReadAllText(Path.Combine(dir, "savedata_backup.json")));
	}

	[Fact]
	public void NothingIsSavedBeforeLoadingOrWhileLocked()
	{
		var dir = Game.NewSave();
		var storage = new GameObject("storage").AddComponent<DataStorage>();
		storage.fileName = "unloaded";
		// This storage has loaded nothing, so SaveData writes no file.
		storage.SaveData();
		Assert.False(File.Exists(Path.Combine(dir, "unloaded.json")));

		Game.Start("wait 1");
		Game.Status.Level = 3;
		// A lock taken under the key "test" keeps the quit from saving.
		GameModel.instance.storage.locker.Lock("test");
		Player.Stop();
		Assert.False(File.Exists(SaveFile(dir)));

		GameModel.instance.storage.locker.Unlock("test");
		GameModel.instance.storage.data.Clear();
		// With storage.data cleared first, Save still writes level 3.
		GameModel.Save();
		Assert.Contains("\"level\":3", File.ReadAllText(SaveFile(dir)));
	}
}
