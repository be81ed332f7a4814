// Stand-in of the script host's world: GTA.World, Entity, Ped, Prop, Vehicle, Blip, Model, the
// ped's weapons and tasks, and Camera. The world keeps what is created until it is deleted.
using System;
using System.Collections.Generic;
using GTA.Math;
using GTA.Native;

namespace GTA {
	public enum BlipSprite { }

	public enum BlipColor { }

	public static class World {
		public static readonly List<Entity> Entities = new List<Entity>();
		public static readonly List<Blip> Blips = new List<Blip>();

		public static Blip CreateBlip(Vector3 position) {
			Blip blip = new Blip();
			blip.Position = position;
			Blips.Add(blip);
			return blip;
		}

		/// <summary>
		/// Only rotation.Z is kept, as the heading; placeOnGround is ignored, while the game drops
		/// the prop to the ground when it is true.
		/// </summary>
		public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround) {
			return new Prop(model, position, rotation.Z);
		}

		public static Ped CreatePed(Model model, Vector3 position, float heading) {
			return new Ped(model, position, heading);
		}
	}

	public struct Model {
		string name;
		bool loaded;

		public Model(string name) {
			this.name = name;
			loaded = false;
		}

		public bool IsValid { get { return !string.IsNullOrEmpty(name); } }
		public bool IsInCdImage { get { return IsValid; } }
		public bool IsLoaded { get { return loaded; } }

		/// <summary>
		/// Any named model is loaded at once and the timeout is ignored; the game's Request waits
		/// up to that long for the model to stream in.
		/// </summary>
		public bool Request(int timeout) {
			loaded = IsValid;
			return loaded;
		}

		public static bool operator ==(Model left, string right) {
			return string.Equals(left.name, right, StringComparison.OrdinalIgnoreCase);
		}

		public static bool operator !=(Model left, string right) {
			return !(left == right);
		}

		public static bool operator ==(Model left, Model right) {
			return left == right.name;
		}

		public static bool operator !=(Model left, Model right) {
			return !(left == right.name);
		}

		public override string ToString() {
			return name;
		}
	}

	public class Blip {
		public Vector3 Position { get; set; }
		public BlipSprite Sprite { get; set; }
		public BlipColor Color { get; set; }
		public string Name { get; set; }
		public bool ShowRoute { get; set; }
		public bool IsShortRange { get; set; }
	}

	public class Camera {
	}

	public abstract class Entity {
		protected Entity(Model model, Vector3 position, float heading) {
			Model = model;
			Position = position;
			Heading = heading;
			World.Entities.Add(this);
		}

		public Model Model { get; set; }
		public Vector3 Position { get; set; }
		public float Heading { get; set; }
		public bool IsDead { get; set; }
		public bool IsInvincible { get; set; }
		public bool HasCollision { get; set; }
		public bool FreezePosition { get; set; }
		public int LodDistance { get; set; }
		public Blip CurrentBlip { get; private set; }

		// The entity goes to the parent's position plus the offset turned by the parent's heading.
		public void AttachTo(Entity entity, int boneIndex, Vector3 position, Vector3 rotation) {
			// The offset is applied once and the bone is ignored; in the game an attached entity
			// keeps following its parent.
			double turn = entity.Heading * System.Math.PI / 180.0;
			float x = (float)(position.X * System.Math.Cos(turn) - position.Y * System.Math.Sin(turn));
			float y = (float)(position.X * System.Math.Sin(turn) + position.Y * System.Math.Cos(turn));
			Position = new Vector3(entity.Position.X + x, entity.Position.Y + y, entity.Position.Z + position.Z);
			Heading = entity.Heading + rotation.Z;
		}

		public Blip AddBlip() {
			CurrentBlip = World.CreateBlip(Position);
			return CurrentBlip;
		}

		public void Delete() {
			World.Entities.Remove(this);
			World.Blips.Remove(CurrentBlip);
		}
	}

	public class Prop : Entity {
		internal Prop(Model model, Vector3 position, float heading) : base(model, position, heading) {
		}
	}

	public class Vehicle : Entity {
		internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading) {
		}
	}

	public class Ped : Entity {
		internal Ped(Model model, Vector3 position, float heading) : base(model, position, heading) {
			Weapons = new WeaponCollection();
			Task = new Tasks();
		}

		public WeaponCollection Weapons { get; private set; }
		public Tasks Task { get; private set; }

		/// <summary>
		/// Does nothing here; the game gives the ped a random outfit.
		/// </summary>
		public void RandomizeOutfit() {
		}
	}

	public class Weapon {
		public WeaponHash Hash;
		public int Ammo;
		public int Tint;
		public readonly List<uint> Components = new List<uint>();
	}

	public class WeaponCollection {
		public readonly List<Weapon> Held = new List<Weapon>();

		public Weapon Give(WeaponHash hash, int ammo, bool equipNow, bool isAmmoLoaded) {
			Weapon weapon = Find((uint)hash);
			if(weapon == null) {
				weapon = new Weapon();
				weapon.Hash = hash;
				Held.Add(weapon);
			}
			weapon.Ammo += ammo;
			return weapon;
		}

		public bool HasWeapon(WeaponHash hash) {
			return Find((uint)hash) != null;
		}

		internal Weapon Find(uint hash) {
			return Held.Find(w => (uint)w.Hash == hash);
		}
	}

	// The vendors' animations and looks have nothing to show here.
	public class Tasks {
		public void LookAt(Entity target, int duration = -1) {
		}

		public void PlayAnimation(string animDict, string animName, float speed, int duration, AnimationFlags flags) {
		}
	}
}
