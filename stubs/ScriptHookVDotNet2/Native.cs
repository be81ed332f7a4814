// Stand-in of the script host's GTA.Native: Function.Call runs the natives whose result is read
// or seen; the others are accepted and ignored.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GTA.Native {
	/// <summary>
	/// The members here are plain ordinals, not the natives' real hashes.
	/// </summary>
	public enum Hash : ulong {
		ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, BEGIN_TEXT_COMMAND_DISPLAY_HELP, DOES_ENTITY_EXIST, DRAW_SPRITE,
		END_TEXT_COMMAND_DISPLAY_HELP, GET_RANDOM_INT_IN_RANGE, GET_TEXTURE_RESOLUTION,
		GIVE_WEAPON_COMPONENT_TO_PED, HAS_STREAMED_TEXTURE_DICT_LOADED, PLAY_SOUND_FRONTEND, REQUEST_ANIM_DICT,
		REQUEST_SCRIPT_AUDIO_BANK, REQUEST_STREAMED_TEXTURE_DICT, SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, SET_PED_CAN_RAGDOLL,
		SET_PED_COMBAT_ATTRIBUTES, SET_PED_FLEE_ATTRIBUTES, SET_PED_HEARING_RANGE, SET_PED_SEEING_RANGE,
		SET_PED_WEAPON_TINT_INDEX, STOP_PED_SPEAKING
	}

	public enum WeaponHash : uint {
		StoneHatchet = 940833800, CandyCane = 1703483498, PistolMk2 = 3219281620, RevolverMk2 = 3415619887,
		DoubleActionRevolver = 2548703416, UpNAtomizer = 2939590305, CeramicPistol = 727643628, NavyRevolver = 2441047180,
		MetalDetector = 3684886537, PericoPistol = 1470379660, WM29Pistol = 465894841, SMGMk2 = 2024373456,
		TacticalSMG = 350597077, AssaultrifleMk2 = 961495388, CarbineRifleMk2 = 4208062921, MilitaryRifle = 2636060646,
		HeavyRifle = 3347935668, ServiceCarbine = 3520460075, CombatMGMk2 = 3686625920, UnholyHellbringer = 1198256469,
		PumpShotgunMk2 = 1432025498, CombatShotgun = 94989220, StunGunMultiplayer = 1171102963, HeavySniperMk2 = 177293209,
		PrecisionRifle = 1853742572, CompactEMPLauncher = 3676729658, Widowmaker = 3056410471, HazardousJerryCan = 3126027122,
		FertilizerCan = 406929569, AcidPackage = 4159824478, SNSPistolMk2 = 2285322324, SpecialCarbineMk2 = 2526821735,
		BullpupRifleMk2 = 2228681469, MarksmanRifleMk2 = 1785463520, RailgunXmas3 = 4272043364
	}

	public class InputArgument {
		internal readonly object Value;

		InputArgument(object value) {
			Value = value;
		}

		public static implicit operator InputArgument(Entity value) { return new InputArgument(value); }
		public static implicit operator InputArgument(string value) { return new InputArgument(value); }
		public static implicit operator InputArgument(int value) { return new InputArgument(value); }
		public static implicit operator InputArgument(uint value) { return new InputArgument(value); }
		public static implicit operator InputArgument(byte value) { return new InputArgument((int)value); }
		public static implicit operator InputArgument(float value) { return new InputArgument(value); }
		public static implicit operator InputArgument(bool value) { return new InputArgument(value); }

		internal uint Hash() {
			return Value is int ? (uint)(int)Value : (uint)Value;
		}
	}

	public static class Function {
		internal static readonly HashSet<string> TextureDicts = new HashSet<string>();
		static readonly Random random = new Random();
		static string help;

		public static void Call(Hash hash, params InputArgument[] arguments) {
			Run(hash, arguments);
		}

		public static T Call<T>(Hash hash, params InputArgument[] arguments) {
			object result = Run(hash, arguments);
			return result == null ? default(T) : (T)result;
		}

		/// <summary>
		/// Natives missing from this switch do nothing, and Call&lt;T&gt; then returns default(T);
		/// the game runs every native.
		/// </summary>
		static object Run(Hash hash, InputArgument[] a) {
			Weapon weapon;
			switch(hash) {
				case Hash.DOES_ENTITY_EXIST:
					return World.Entities.Contains(a[0].Value as Entity);
				case Hash.GET_RANDOM_INT_IN_RANGE:
					return random.Next((int)a[0].Value, (int)a[1].Value);
				// The dictionary counts as loaded at once; in the game it streams in over later
				// frames.
				case Hash.REQUEST_STREAMED_TEXTURE_DICT:
					TextureDicts.Add((string)a[0].Value);
					break;
				case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED:
					return TextureDicts.Contains((string)a[0].Value);
				case Hash.GIVE_WEAPON_COMPONENT_TO_PED:
					weapon = ((Ped)a[0].Value).Weapons.Find(a[1].Hash());
					if(weapon != null && !weapon.Components.Contains(a[2].Hash())) weapon.Components.Add(a[2].Hash());
					break;
				case Hash.SET_PED_WEAPON_TINT_INDEX:
					weapon = ((Ped)a[0].Value).Weapons.Find(a[1].Hash());
					if(weapon != null) weapon.Tint = (int)a[2].Value;
					break;
				case Hash.DRAW_SPRITE:
					Host.Show(string.Format(CultureInfo.InvariantCulture, "sprite: {0}/{1} at {2} {3}", a[0].Value, a[1].Value, a[2].Value, a[3].Value));
					break;
				case Hash.PLAY_SOUND_FRONTEND:
					Host.Show("sound: " + a[1].Value + " " + a[2].Value);
					break;
				case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
					help = "";
					break;
				case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
					help += a[0].Value;
					break;
				case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
					Host.Show("help: " + help);
					break;
			}
			return null;
		}
	}
}
