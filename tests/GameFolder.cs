// Each test gets a new world under the stand-in and a game folder of its own, holding a copy of
// the shipped settings file, as the current directory; tests run one at a time.
using System;
using System.IO;
using GTA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameFolder {
	public static OnlineWeapons.OnlineWeapons Start() {
		string folder = Path.Combine(Path.GetTempPath(), "onlineweapons-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "scripts"));
		File.Copy(Path.Combine(AppContext.BaseDirectory, "scripts", "OnlineWeapons.ini"), Path.Combine(folder, "scripts", "OnlineWeapons.ini"));
		Directory.SetCurrentDirectory(folder);
		Host.Reset();
		return new OnlineWeapons.OnlineWeapons();
	}
}

static class Frames {
	// Runs a frame and returns what it printed.
	public static string Run(params Control[] pressed) {
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try {
			Host.RunFrame(pressed);
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}
}
