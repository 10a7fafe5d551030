// Downloads from level 5 (versions and bundles from the resources server stand-in, the downloading page,
// the retry dialog, the bundle's sprites on the character), and the rules of DownloadURL and Downloader.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game;

public class DownloadTests
{
	/// <summary>
	/// The item given to Osomatsu and worn as his outfit in LevelFiveSave.
	/// </summary>
	const int Pajama = 0x10101;
	/// <summary>
	/// Read once, so ServersAt and ServersWith can go back to and copy the shared servers folder.
	/// </summary>
	static readonly string Servers = ServersDir();
	static readonly string[] Names = { "osomatsu", "karamatsu", "choromatsu", "ichimatsu", "juushimatsu", "todomatsu" };

	static string ServersDir()
	{
		// Runs Game's static constructor, which sets GAME_SERVERS_DIR, before the variable is
		// read, since this field may be initialised before any Game member is used.
		RuntimeHelpers.RunClassConstructor(typeof(Game).TypeHandle);
		return Environment.GetEnvironmentVariable("GAME_SERVERS_DIR");
	}

	/// <summary>A quit game at level 5, Osomatsu chosen and wearing his second outfit; returns the save folder.</summary>
	static string LevelFiveSave()
	{
		Game.NewGameWith("Osomatsu");
		Game.Status.Level = 5;
		Game.Status.AddItem(Pajama, 1);
		Game.Status.GetNeet("Osomatsu").Cloth = GameModel.itemList.First(i => i.itemID == Pajama);
		Player.Stop();
		// The folder NewSave made and the quit just saved to.
		return Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
	}

	/// <summary>Points the servers setting at dir (null: a folder that does not exist) until disposed.</summary>
	sealed class ServersAt : IDisposable
	{
		/// <summary>
		/// With null the setting points at a temp folder that nothing here creates, so every
		/// download fails.
		/// </summary>
		public ServersAt(string dir) { Environment.SetEnvironmentVariable("GAME_SERVERS_DIR", dir ?? Path.Combine(Path.GetTempPath(), "no-servers")); }
		public void Dispose() { Environment.SetEnvironmentVariable("GAME_SERVERS_DIR", Servers); }
	}

	/// <summary>A copy of the resources server with one file changed.</summary>
	static string ServersWith(string file, string text)
	{
		var dir = Path.Combine(Path.GetTempPath(), "neet-servers-" + Guid.NewGuid().ToString("N"));
		var from = Path.Combine(Servers, "resources.example");
		foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			// Only the resources.example tree is copied, keeping its layout; the changed file is
			// then written over its copy under Android.
			var to = Path.Combine(dir, "resources.example", Path.GetRelativePath(from, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		File.WriteAllText(Path.Combine(dir, "resources.example", "Android", file), text);
		return dir;
	}

	static string Versions(string save)
	{
		var path = Path.Combine(save, "downloadedVersions.json");
		// "" when nothing was recorded, so Contains checks fail with a clear message.
		return File.Exists(path) ? File.ReadAllText(path) : "";
	}

	static bool FailureDialogShown()
	{
		var dialog = Find<DialogUI>();
		// The failure dialog is recognised by a Text child with that message, not by the dialog's
		// type.
		return dialog != null && dialog.GetComponentsInChildren<Text>().Any(t => t.text == "ダウンロード失敗しました");
	}

	[Fact]
	public void LevelFiveWaitsAtTheLogoForTheBundlesAndDrawsTheOutfitFromThem()
	{
		var save = LevelFiveSave();
		Game.Start("wait 0.2");
		Assert.NotNull(Find<LogoPageController>());
		var page = Find<DownLoadingPageController>();
		Assert.NotNull(page);
		var download = Linker.Get<Download>();
		// Steps frame by frame, at most 300 frames, until Progress reaches 1.
		for (int n = 0; n < 300 && download.Progress.Value < 1f; n++) Player.Step();
		Assert.Equal(1f, download.Progress.Value);
		// 1.8 s after completion the bar's last image has width and the logo still shows; 0.4 s
		// later the downloading page is destroyed, which Unity's equality reports as null.
		Player.Frames(1.8f);
		Assert.True(page.GetComponentsInChildren<Image>().Last().rectTransform.sizeDelta.x > 0);
		Assert.NotNull(Find<LogoPageController>());
		Player.Frames(0.4f);
		Assert.True(page == null);
		Assert.Null(Find<LogoPageController>());
		Assert.NotNull(Find<LoadingPageController>());
		// Each of the six names is recorded with version "1".
		foreach (var name in Names) Assert.Contains("\"" + name + "\":\"1\"", Versions(save));

		// Past the title, the outfit after the first is drawn from Osomatsu's bundle.
		Player.Execute("wait 5");
		Player.Execute("tap");
		Player.Execute("wait 1");
		Assert.Matches("^osomatsu_p0[145]_c02_f0[1-5]$", Find<NeetUI>().NeetSpriteName);
		Player.Stop();

		// A later start loads the recorded versions from the cache, with no server at all.
		using (new ServersAt(null))
		{
			Game.Start("wait 2");
			Assert.All(Names, name => Assert.NotNull(Linker.Get<Download>().GetAssetBundle(name)));
			Assert.False(FailureDialogShown());
			Player.Execute("wait 3");
			Assert.Null(Find<LogoPageController>());
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WithoutTheServerTheFailureDialogRetriesOnClose()
	{
		var save = LevelFiveSave();
		using (new ServersAt(null))
		{
			Game.Start("wait 1");
			Assert.True(FailureDialogShown());
			Assert.NotNull(Find<LogoPageController>());
			Player.Execute("click DialogUI.OnClickCloseDialog");
			Player.Execute("wait 1");
			// Closing retries while the servers are still missing, so the dialog comes back; after
			// the using block the setting is restored and the next close succeeds.
			Assert.True(FailureDialogShown());
		}
		Player.Execute("click DialogUI.OnClickCloseDialog");
		Player.Execute("wait 4");
		Assert.False(FailureDialogShown());
		Assert.Null(Find<LogoPageController>());
		Assert.Contains("\"todomatsu\":\"1\"", Versions(save));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ARetryAfterSomeBundlesCameCountsItsProgressFromNothing()
	{
		LevelFiveSave();
		var servers = ServersWith("versions.json", File.ReadAllText(Path.Combine(Servers, "resources.example", "Android", "versions.json")));
		File.Delete(Path.Combine(servers, "resources.example", "Android", "1", "todomatsu"));
		using (new ServersAt(servers))
		{
			Game.Start("wait 3");
			Assert.True(FailureDialogShown());
		}
		Player.Execute("click DialogUI.OnClickCloseDialog");
		// Just after the close the progress is at most half, not carried over from the first try.
		Assert.InRange(Linker.Get<Download>().Progress.Value, 0f, 0.5f);
		Player.Execute("wait 4");
		Assert.Equal(1f, Linker.Get<Download>().Progress.Value);
		Assert.False(FailureDialogShown());
	}

	[Fact]
	public void RemoteAndLocalUrls()
	{
		Game.NewSave();
		var bundle = DownloadURL.CreateRemote("1", "", "osomatsu");
		var versions = DownloadURL.CreateRemote("", null, "versions.json");
		var inFolder = DownloadURL.CreateRemote("2", "art", "karamatsu");
		// The query of the first URL; each later call's query is one less, and an empty or null
		// folder adds no path segment.
		var query = long.Parse(bundle.Split('=')[1]);
		Assert.Equal("https://resources.example/Android/1/osomatsu?query=" + query, bundle);
		Assert.Equal("https://resources.example/Android/versions.json?query=" + (query - 1), versions);
		Assert.Equal("https://resources.example/Android/2/art/karamatsu?query=" + (query - 2), inFolder);
		Assert.Equal("file://" + Application.persistentDataPath + "/osomatsu", DownloadURL.CreateLocal("osomatsu"));
	}

	[Theory]
	[InlineData("x")]	// not a number: the cache cannot take it
	[InlineData("7")]	// a number with nothing cached under it
	public void AFailedLocalLoadForgetsItsVersion(string version)
	{
		var save = LevelFiveSave();
		// Osomatsu's recorded version is x or 7, beside a valid Karamatsu entry.
		File.WriteAllText(Path.Combine(save, "downloadedVersions.json"), "{\"osomatsu\":\"" + version + "\",\"karamatsu\":\"1\"}");
		using (new ServersAt(null))
		{
			Game.Start("wait 1");
			Assert.True(FailureDialogShown());
		}
		// After the failed local load only Karamatsu's version remains.
		Assert.Equal("{\"karamatsu\":\"1\"}", Versions(save));
	}

	[Fact]
	public void ARemoteVersionThatIsNoNumberIsNeitherLoadedNorRecorded()
	{
		var save = LevelFiveSave();
		using (new ServersAt(ServersWith("versions.json", "{\"versions\":[{\"name\":\"osomatsu\",\"version\":\"v1\"}]}")))
		{
			Game.Start("wait 1");
			Assert.True(FailureDialogShown());
		}
		// Nothing recorded and no BundleCache folder made for the version v1.
		Assert.Equal("{}", Versions(save));
		Assert.False(Directory.Exists(Path.Combine(save, "BundleCache")));
	}

	[Fact]
	public void ASpriteMissingFromTheBundleGivesTheDefaultImage()
	{
		LevelFiveSave();
		// Osomatsu's bundle holds a single sprite name, so the outfit's sprite is not in it.
		using (new ServersAt(ServersWith("1/osomatsu", "osomatsu_p01_c03_f01\n")))
		{
			Game.Start("wait 8", "tap", "wait 1");
			Assert.Equal("osomatsu_special", Find<NeetUI>().NeetSpriteName);
		}
	}
}
