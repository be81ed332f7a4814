// Stand-in of the script host's GTA.Script, with the host's part (Host) that the example and the
// tests use: run a frame, abort a script, reset the world.
using System;
using System.Collections.Generic;

namespace GTA {
	public abstract class Script {
		public event EventHandler Tick;
		public event EventHandler Aborted;

		protected Script() {
			Host.Scripts.Add(this);
		}

		// The real host yields the script for that long; here the game time simply moves on.
		public static void Wait(int ms) {
			Game.GameTime += ms;
		}

		internal void RaiseTick() {
			if(Tick != null) Tick(this, EventArgs.Empty);
		}

		internal void RaiseAborted() {
			if(Aborted != null) Aborted(this, EventArgs.Empty);
		}
	}

	public static class Host {
		public const int FrameTime = 33;
		internal static List<Script> Scripts = new List<Script>();

		static Host() {
			Reset();
		}

		// One frame: the given controls are just pressed in it, every script ticks, time moves on.
		public static void RunFrame(params Control[] pressed) {
			Game.Pressed = new HashSet<Control>(pressed);
			foreach(Script script in Scripts.ToArray()) {
				script.RaiseTick();
			}
			Game.Pressed.Clear();
			Game.GameTime += FrameTime;
		}

		public static void Abort(Script script) {
			Scripts.Remove(script);
			script.RaiseAborted();
		}

		// A new world holding only the player, player_zero at the origin, and no scripts.
		public static void Reset() {
			Scripts.Clear();
			World.Entities.Clear();
			World.Blips.Clear();
			Native.Function.TextureDicts.Clear();
			Game.GameTime = 0;
			Game.Pressed = new HashSet<Control>();
			Game.Player = new Player(new Ped(new Model("player_zero"), new Math.Vector3(0f, 0f, 0f), 0f));
		}

		internal static void Show(string line) {
			Console.WriteLine(line);
		}
	}
}
