/*
 * Checks that weapons saved per character section come back: each test writes keys into the
 * Michael, Trevor, Franklin or Settings sections, runs frames and compares the player ped's
 * weapons, ammo, attachments and tint.
 */
using System.Linq;
using GTA;
using GTA.Native;
using Xunit;

public class SavedWeaponsTests {
	static OnlineWeapons.OnlineWeapons StartWithSaved() {
		var script = GameFolder.Start();
		script.Write("PistolMk2", "1", "Michael");
		script.Write("PistolMk2 Suppressor", "1", "Michael");
		script.Write("PistolMk2 Tint", "2", "Michael");
		script.Write("SMGMk2", "1", "Michael");
		script.Write("HeavyRifle", "1", "Trevor");
		script.Write("CombatShotgun", "1", "Franklin");
		return script;
	}

	static WeaponHash[] Held() {
		// Sorted by enum name, so the order in which weapons are given does not matter.
		return Game.Player.Character.Weapons.Held.Select(w => w.Hash).OrderBy(h => h.ToString()).ToArray();
	}

	[Fact]
	public void FirstFrameGivesTheCharactersWeaponsWithAttachmentsAndTint() {
		StartWithSaved();
		Host.RunFrame();
		Assert.Equal(new[] { WeaponHash.PistolMk2, WeaponHash.SMGMk2 }, Held());
		Weapon pistol = Game.Player.Character.Weapons.Held.Single(w => w.Hash == WeaponHash.PistolMk2);
		Assert.Equal(999, pistol.Ammo);
		Assert.Equal(new uint[] { 3271853210 }, pistol.Components);
		Assert.Equal(2, pistol.Tint);
	}

	[Fact]
	public void AnotherModelGetsTheSectionThatNpcWeaponsPicks() {
		var script = StartWithSaved();
		// With NPC Weapons at 2, a non-player model gets the Franklin section, the only one
		// holding CombatShotgun.
		script.Write("NPC Weapons", "2", "Settings");
		Game.Player.Character.Model = new Model("a_m_y_business_02");
		Host.RunFrame();
		Assert.Equal(new[] { WeaponHash.CombatShotgun }, Held());
	}

	[Fact]
	public void CharacterSwitchGivesTheNewCharactersWeapons() {
		StartWithSaved();
		Host.RunFrame();
		Game.Player.Character.Model = new Model("player_one");
		Host.RunFrame();
		// Weapons given for Michael stay after the switch; player_one adds Franklin's shotgun, not
		// Trevor's rifle.
		Assert.Equal(new[] { WeaponHash.CombatShotgun, WeaponHash.PistolMk2, WeaponHash.SMGMk2 }, Held());
	}
}
