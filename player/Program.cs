// The console start: settings from the environment (GAME_SAVE_DIR: the save folder; GAME_SERVERS_DIR: the folder of
// server hosts that WWW reads), then the player reads commands from standard input.
using System;
using System.IO;
using System.Text;

public static class Program
{
	public static int Main()
	{
		Console.OutputEncoding = Encoding.UTF8;
		// Without a servers folder WWW would call the hosts the code names: use the project's stand-ins.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVERS_DIR")))
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "stubs", "servers")))
				{
					Environment.SetEnvironmentVariable("GAME_SERVERS_DIR", Path.Combine(d.FullName, "stubs", "servers"));
					break;
				}
		Player.Run(Console.In, Console.Out, realTime: true);
		return 0;
	}
}
