// Stand-in of the script host's GTA.Game, Player and UI types: what a player would see or hear
// is printed, a line each.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace GTA {
	public enum Control { Context, FrontendLeft, FrontendRight, ScriptPadUp, ScriptPadDown, FrontendAccept, ScriptRDown, Sprint, Reload, PhoneUp, CharacterWheel }

	public enum Font { ChaletLondon }

	public enum AnimationFlags { Loop = 1 }

	public static class Game {
		internal static HashSet<Control> Pressed;

		public static Player Player { get; internal set; }
		public static int GameTime { get; internal set; }

		/// <summary>
		/// Ignores the input group, which the game's native receives.
		/// </summary>
		public static bool IsControlJustPressed(int inputGroup, Control control) {
			return Pressed.Contains(control);
		}

		// Nothing else reads the blocked controls here.
		public static void DisableControlThisFrame(int inputGroup, Control control) {
		}
	}

	public class Player {
		public Player(Ped character) {
			Character = character;
			CanControlCharacter = true;
			Money = 100000;
		}

		public Ped Character { get; private set; }
		public bool CanControlCharacter { get; set; }
		public int Money { get; set; }
	}

	public static class UI {
		public static void ShowHelpMessage(string text) {
			Host.Show("help: " + text);
		}

		public static void Notify(string text) {
			Host.Show("notification: " + text);
		}
	}

	public class UIText {
		/// <summary>
		/// Keeps only caption and scale; the game's UIText also draws with the other arguments.
		/// </summary>
		public UIText(string caption, Point position, float scale, Color color, Font font, bool centered, bool shadow, bool outline) {
			Caption = caption;
			Scale = scale;
		}

		public string Caption { get; set; }
		public float Scale { get; set; }
		public bool Enabled { get; set; }

		public void Draw() {
			if(Enabled) Host.Show("text: " + Caption + " (scale " + Scale.ToString(CultureInfo.InvariantCulture) + ")");
		}
	}
}
