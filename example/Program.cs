// Does the script host's part: loads the script in a game folder and runs a frame for each line
// of standard input. See README.md for the commands.
using System;
using System.Globalization;
using System.IO;
using GTA;
using GTA.Math;

static class Program {
	static void Main(string[] args) {
		// The script is created only after this, so any relative path it opens resolves inside the
		// given game folder, or the program's own folder when no argument is given.
		Directory.SetCurrentDirectory(args.Length > 0 ? args[0] : AppContext.BaseDirectory);
		var script = new OnlineWeapons.OnlineWeapons();
		// Game.Player is first set by Host's static constructor, which runs when Script's
		// constructor adds the new script to Host.Scripts, so this read must follow the line
		// above.
		Ped player = Game.Player.Character;
		string line;
		while((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Control control;
			if(words.Length == 0) {
				Host.RunFrame();
			} else if(words[0] == "status") {
				Status(player);
			} else if(words[0] == "goto" && words.Length == 4) {
				player.Position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
				Host.RunFrame();
			} else if(words[0] == "model" && words.Length == 2) {
				player.Model = new Model(words[1]);
				Host.RunFrame();
			} else if(words[0] == "die") {
				// The ped is dead for exactly one frame and alive again before the next one.
				player.IsDead = true;
				Host.RunFrame();
				player.IsDead = false;
			} else if(Enum.TryParse(words[0], true, out control)) {
				Host.RunFrame(control);
			} else {
				Console.WriteLine("unknown command: " + line);
			}
		}
		Host.Abort(script);
		Console.WriteLine("entities left in the world: " + World.Entities.Count);
	}

	static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static void Status(Ped player) {
		Console.WriteLine("money: " + Game.Player.Money + ", control: " + Game.Player.CanControlCharacter + ", model: " + player.Model + ", game time: " + Game.GameTime);
		foreach(Weapon weapon in player.Weapons.Held) {
			Console.WriteLine("weapon: " + weapon.Hash + ", ammo " + weapon.Ammo + ", components [" + string.Join(" ", weapon.Components) + "], tint " + weapon.Tint);
		}
		foreach(Blip blip in World.Blips) {
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "blip: {0}, sprite {1}, at {2:0.###} {3:0.###} {4:0.###}", blip.Name, (int)blip.Sprite, blip.Position.X, blip.Position.Y, blip.Position.Z));
		}
	}
}
