using System.Linq;
using GTA;
using GTA.Native;
using Xunit;

public class VendorTests {
	static Ped[] Vendors() {
		// Every ped except the player counts as a vendor.
		return World.Entities.OfType<Ped>().Where(p => p != Game.Player.Character).ToArray();
	}

	// Starts the script, stands at a vendor, opens the menu and runs the frame that builds it.
	static OnlineWeapons.OnlineWeapons OpenMenu() {
		var script = GameFolder.Start();
		Host.RunFrame();
		Game.Player.Character.Position = Vendors()[0].Position;
		Assert.Contains("Press ~INPUT_CONTEXT~ to purchase weapons.", Frames.Run());
		Frames.Run(Control.Context);
		Frames.Run();
		return script;
	}

	[Fact]
	public void VendorsArePlacedUnlessDisabledAndDeletedOnAbort() {
		var script = GameFolder.Start();
		Host.RunFrame();
		// The first frame brings thirteen vendors, each with a Weapon Market blip, and 26 props.
		Assert.Equal(13, Vendors().Length);
		Assert.Equal(26, World.Entities.OfType<Prop>().Count());
		Assert.Equal(13, World.Blips.Count(b => b.Name == "Weapon Market" && (int)b.Sprite == 910));

		Host.Abort(script);
		Assert.Empty(Vendors());
		Assert.Empty(World.Entities.OfType<Prop>());

		script = GameFolder.Start();
		script.Write("Disable High End Apartment Interaction Prompts", "1", "Settings");
		Host.RunFrame();
		Assert.Empty(Vendors());
		Assert.Empty(World.Entities.OfType<Prop>());
		Assert.Empty(World.Blips);
	}

	[Fact]
	public void MenuCyclesWeaponsAndBuysOnce() {
		var script = OpenMenu();
		Assert.False(Game.Player.CanControlCharacter);
		Assert.Contains("Weapon: MarksmanRifleMk2", Frames.Run());
		Frames.Run(Control.FrontendRight);
		Frames.Run();
		Assert.Contains("Weapon: StoneHatchet", Frames.Run());
		Frames.Run(Control.FrontendLeft);
		Frames.Run();
		Assert.Contains("Weapon: MarksmanRifleMk2", Frames.Run());

		Frames.Run(Control.FrontendRight);
		Frames.Run();
		// Down then Accept buys the StoneHatchet: money falls from 100000 to 90000 and 999 rounds
		// are given.
		Frames.Run(Control.ScriptPadDown);
		Frames.Run(Control.FrontendAccept);
		Assert.Equal(90000, Game.Player.Money);
		Assert.Equal(999, Game.Player.Character.Weapons.Held.Single(w => w.Hash == WeaponHash.StoneHatchet).Ammo);
		Assert.Equal("1", script.Read("StoneHatchet", "Michael"));

		Assert.Contains("notification: You already own this weapon.", Frames.Run(Control.FrontendAccept));
		Assert.Equal(90000, Game.Player.Money);

		// 9999 is too little for the CandyCane, so the purchase fails and the money stays.
		Game.Player.Money = 9999;
		Frames.Run(Control.FrontendRight);
		Frames.Run();
		Frames.Run(Control.ScriptPadDown);
		Assert.Contains("notification: You don't have enough money.", Frames.Run(Control.FrontendAccept));
		Assert.Equal(9999, Game.Player.Money);
		Assert.False(Game.Player.Character.Weapons.HasWeapon(WeaponHash.CandyCane));
		Assert.Equal("0", script.Read("CandyCane", "Michael"));
	}

	[Fact]
	public void ReloadOrDeathClosesTheMenu() {
		OpenMenu();
		Frames.Run(Control.Reload);
		Assert.True(Game.Player.CanControlCharacter);
		Assert.DoesNotContain("Weapon:", Frames.Run());

		OpenMenu();
		int time = Game.GameTime;
		Game.Player.Character.IsDead = true;
		Frames.Run();
		Assert.True(Game.Player.CanControlCharacter);
		// Game time moves only by 33 per frame and by Script.Wait, so a jump of 20000 or more in
		// one frame shows that the script waited after the death.
		Assert.True(Game.GameTime - time >= 20000);
	}
}
