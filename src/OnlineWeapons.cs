/*
 * Sells weapons from vendor stands placed around the map and re-equips each story character's
 * purchased weapons and attachments from scripts\OnlineWeapons.ini. Everything runs from onTick as
 * a state machine: state 0 resolves the INI section from the player model, gives saved weapons and
 * spawns the crate-and-vendor stands unless a setting disables them. State 1 re-equips on a
 * character switch and opens the menu when the player is beside a vendor, and states 2 and 3 build
 * and run the menu. A purchase deducts money and writes "1" under the weapon's name, which later
 * equip passes read back. INI access goes through Win32 profile API wrappers that default to a
 * section named after the assembly. The spawn helpers return their results through the spawnedprop
 * and tped fields, so callers read those right after each spawn; on abort, the peds and props kept
 * in lists are deleted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GTA;

using GTA.Math;
using GTA.Native;

namespace OnlineWeapons {
	/// <summary>
	/// Script instance loaded by ScriptHookVDotNet; all state lives in its fields and all work runs
	/// from its Tick and Aborted events.
	/// </summary>
	public class OnlineWeapons : Script {
		/// <summary>
		/// Win32 INI writer used by Write. Under the standard profile API, a null Value removes the
		/// key and a null Key removes the whole section, which DeleteKey and DeleteSection rely on.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

		/// <summary>
		/// Win32 INI reader used by Read. It copies at most Size - 1 characters plus a terminating
		/// null into RetVal, and falls back to Default when the key or section is absent.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

		/// <summary>
		/// Resolved to an absolute path once, at construction, against the process's current
		/// directory. The profile API looks for a file name without a full path in the Windows
		/// directory, so the full path keeps reads and writes on the scripts folder's INI.
		/// </summary>
		private string Path = new FileInfo("scripts\\OnlineWeapons.ini").FullName;
		/// <summary>
		/// The running assembly's name, used as the INI section whenever a caller passes no
		/// section.
		/// </summary>
		private string EXE = Assembly.GetExecutingAssembly().GetName().Name;

		/// <summary>
		/// Returns the stored text, or an empty string when the key or section is missing, because
		/// the default passed is empty. Values longer than 254 characters come back cut to 254
		/// because of the 255-character buffer. Callers that pass the result to int.Parse get a
		/// FormatException on an empty or non-numeric value.
		/// </summary>
		public string Read(string Key, string Section = null)
		{
			var RetVal = new StringBuilder(255);
			GetPrivateProfileString(Section ?? EXE, Key, "", RetVal, 255, Path);
			return RetVal.ToString();
		}

		/// <summary>
		/// Writes Value under Key in Section, or in the assembly-named section when Section is
		/// null; the profile API creates the file, section or key as needed.
		/// </summary>
		public void Write(string Key, string Value, string Section = null)
		{
			WritePrivateProfileString(Section ?? EXE, Key, Value, Path);
		}

		/// <summary>
		/// Passes a null value through Write, which the profile API treats as a request to remove
		/// Key from the section.
		/// </summary>
		public void DeleteKey(string Key, string Section = null)
		{
			Write(Key, null, Section ?? EXE);
		}

		/// <summary>
		/// Passes a null key, which removes the named section together with every key in it.
		/// </summary>
		public void DeleteSection(string Section = null)
		{
			Write(null, null, Section ?? EXE);
		}

		/// <summary>
		/// True only when the key holds a non-empty value, so a key written with an empty value
		/// reports false just like a missing one.
		/// </summary>
		public bool KeyExists(string Key, string Section = null)
		{
			return Read(Key, Section).Length > 0;
		}

		/// <summary>
		/// Only hooks the per-frame handler and the cleanup handler; the first onTick, with state
		/// at 0, does all the setup.
		/// </summary>
		public OnlineWeapons() {
			Tick += onTick;
			Aborted += OnShutdown;
		}

		/// <summary>
		/// Deletes each ped in pedlist and each prop in proplist that still exists in the world,
		/// then empties both lists. Entities the game has already removed are skipped through the
		/// DOES_ENTITY_EXIST check.
		/// </summary>
		private void OnShutdown(object sender, EventArgs e) {
			foreach(Ped ped in pedlist) {
				if(Function.Call<bool>(Hash.DOES_ENTITY_EXIST, ped)) {
					ped.Delete();
				}
			}

			pedlist.Clear();

			foreach(Prop prop in proplist) {
				if(Function.Call<bool>(Hash.DOES_ENTITY_EXIST, prop)) {
					prop.Delete();
				}
			}

			proplist.Clear();
		}

		private Camera MainCam {
			get {
				return _maincam;
			}
		}

		private int D0;
		private int D1;
		private int D2;
		private int D3 = -1;
		private int D4;
		private int D5;
		private int D6;
		private int D7;
		private int D8;
		private int D9 = -1;
		private int D10;
		private int D11;
		private int D12;
		private int D13;
		private int D14;
		private int T0;
		private int T1;
		private int T2 = -1;
		private int T3;
		private int T4;
		private int T5;
		private int T6;
		private int T7;
		private int T8;
		private int T9;
		private int T10;
		private int T11;
		private int T12;
		private int T13 = -1;
		private int T14 = -1;
		bool lootcam = false;
		bool haskeys = false;
		bool twostageanim = false;
		/// <summary>
		/// Game time in milliseconds after which player speech is switched back on; -1 means no
		/// deadline is pending.
		/// </summary>
		private int speechdeadline = -1;
		private bool use2 = false;
		private bool usped = false;
		private int simpleanim = -1;
		private bool dualanim = true;
		private bool pae = false;
		/// <summary>
		/// Clip name chosen by pickvendoranimation, played by the vendor spawned right after that
		/// pick.
		/// </summary>
		string vaultcontstring2 = null;
		float cashspeedfloat;
		bool depo22done = false;
		private Prop sg = null;
		int avicci;
		float tablerangefloat2 = 0.45f;
		Prop wb = null;
		bool firstanimationforcayodone = false;
		/// <summary>
		/// INI section holding the weapon keys for the current character: Michael, Trevor or
		/// Franklin. Until it is first set it is null, and Read then falls back to the
		/// assembly-named section.
		/// </summary>
		string weaponsection = null;
		float bagrangefloat2 = 0.4f;
		bool cashnuts = false;
		bool key1agg = false;
		bool twopr = false;
		bool trolleylooting1active = true;
		bool backingass2 = false;
		int deleteswitch = -1;
		/// <summary>
		/// Shared text slot: pickvendoranimation stores an animation dictionary here while stands
		/// spawn, and state 2 later overwrites it with the selected weapon's name for the menu
		/// label.
		/// </summary>
		string vaultcontstring = null;
		bool ssb = false;
		bool speakthatshit = false;
		bool drillingboxesactive = true;
		int cashanimt1index2 = -1;
		List<Prop> permlist = new List<Prop>();
		int displaytextcashindex = -1;
		private List<Ped> coppeds = new List<Ped>();
		/// <summary>
		/// Every prop created through spawnproptolist is appended here, and OnShutdown deletes
		/// them.
		/// </summary>
		List<Prop> proplist = new List<Prop>();
		List<Prop> proplist2 = new List<Prop>();
		List<Prop> attatchlist = new List<Prop>();
		int saindex;
		/// <summary>
		/// Blips from spawnblip when addtolist is set and l2 is false; objblips2 receives them when
		/// l2 is true.
		/// </summary>
		List<Blip> objblips = new List<Blip>();
		List<Blip> objblips2 = new List<Blip>();
		/// <summary>
		/// Peds created through spawnpedtolist, which in this code are the vendors. State 1 scans
		/// it for one within 1.7 units of the player, and OnShutdown deletes its members.
		/// </summary>
		List<Ped> pedlist = new List<Ped>();
		List<Ped> addpeds = new List<Ped>();
		Prop paep = null;
		/// <summary>
		/// When true, spawnproptolist turns collision off on each new prop regardless of its
		/// collision argument.
		/// </summary>
		bool nextnocollision = false;
		List<Vehicle> vehlist = new List<Vehicle>();
		List<Ped> intpeds = new List<Ped>();
		List<Vehicle> vehlist2 = new List<Vehicle>();
		bool deco = false;
		bool copsin = false;
		Prop vaultt1prop = null;
		Vector3 bp;
		int mai2 = -1;
		int ccsai = -1;
		int jetswitch;
		int cashtablelooting1index2 = -1;
		int tii = -1;
		bool deb = false;
		int bdai = -1;
		List<Ped> interiorpeds = new List<Ped>();
		bool rspwn = false;
		int gateshotcount = 0;
		bool initb = false;
		bool cleartasks = false;
		Blip cam9b = null;
		Blip cam8b = null;
		Vector3 sarot;
		int vindex = 0;
		string animindexi = null;
		string panimi = null;
		string proanimi = null;
		bool heistactive = false;
		Prop temprop = null;
		float drinkz;
		bool insattack = true;
		bool delsimpphone = false;
		int hei = -1;
		bool opd = false;
		bool sidelooted = false;
		Prop depobocprop22 = null;
		int millinttake;
		string colorcash = null;
		int totalchecker;
		bool bhacked = false;
		int nwoti = 0;
		int ntime = 1;
		/// <summary>
		/// Doubles as the loop counter of both equip loops, so between the start of such a loop and
		/// the reset to 1 after it, its value is a weapon index, not a state.
		/// </summary>
		int state = 0;
		Ped sped = null;
		bool atl = true;
		string componenttype = "Head";
		Prop lapt = null;
		string panimi2 = null;
		int playergrabcashREALtrollyt1;
		int lindexphasenum;
		int ctimer = 1;
		bool iic = false;
		string ped1model = "cs_barry";
		string ped2model = "cs_barry";
		string ped3model = "cs_barry";
		int i2 = 0;
		string arole = "Crowd Control";
		string brole = "Crowd Control";
		string crole = "Crowd Control";
		string cashorgoldanimtable22 = null;
		int totaltimechecker;
		int evt = -1;
		bool cowone = true;
		string proanimi2 = null;
		int iint = 0;
		int ptrolly = -1;
		Vehicle pveh = null;
		int gateshotcount2;
		int gateshotcount3;
		bool depo2done = false;
		bool depo3done = false;
		int playergrabcashtrollyt2;
		float pedViewingAngle = 130f;
		Prop hosep = null;
		float pedRangeVision = 30f;
		bool wpb = false;
		bool bad = false;
		bool madurolocked = false;
		int cashanimt1int;
		Vector3 removevec;
		int playergrabcasht1;
		int enemctimes = 0;
		string cashorgoldanimtable21 = null;
		/// <summary>
		/// Scratch flag. In state 0 it makes the equip loop run; in state 3 it records the step
		/// direction, true for Right and false for Left.
		/// </summary>
		bool tbool1 = false;
		/// <summary>
		/// Set by Right or Left in state 3 and used in the same frame to move weaponindex; state 2
		/// clears it.
		/// </summary>
		bool stepweapon = false;
		bool tbool3 = false;
		bool tbool4 = false;
		Blip crateb = null;
		bool inc2 = false;
		bool inc4 = false;
		bool inc3 = false;
		int pr2;
		int nxt = -1;
		Prop laptopprop = null;
		bool iit = false;
		bool pg1 = false;
		bool pg2 = false;
		bool pg3 = false;
		bool pg4 = false;
		Prop depobocprop2;
		Blip cashtable1blip2 = null;
		/// <summary>
		/// Chooses which of the two blip lists spawnblip appends to.
		/// </summary>
		bool l2 = false;
		/// <summary>
		/// Reset to 0 each time state 2 rebuilds the menu, so every weapon step starts on the
		/// weapon-name row.
		/// </summary>
		int menurow;
		int take100int;
		UIText customizetext;
		List<Prop> truckplist = new List<Prop>();
		bool animover;
		int lpl = 0;
		bool isinside = false;
		bool atta = true;
		int wnts = -1;
		bool je = false;
		int bi;
		Ped tellerped;
		bool fcars = false;
		bool eqg = false;
		bool dotp = true;
		bool rap = false;
		bool cam9;
		int mis = -1;
		List<Prop> proplist3 = new List<Prop>();
		string textlooting;
		List<Prop> tplist = new List<Prop>();
		int dgame = -1;
		Prop bagprop;
		List<int> dl = new List<int>();
		List<Prop> dpl = new List<Prop>();
		bool addv = true;
		List<Vector3> mov1 = new List<Vector3>();
		List<Vector3> mov2 = new List<Vector3>();
		List<Vector3> mgv = new List<Vector3>();
		List<float> moh1 = new List<float>();
		List<float> moh2 = new List<float>();
		List<float> mgh = new List<float>();
		List<Vector3> hov1 = new List<Vector3>();
		List<Vector3> hov2 = new List<Vector3>();
		List<Vector3> hgv = new List<Vector3>();
		List<float> hoh1 = new List<float>();
		List<float> hoh2 = new List<float>();
		List<float> hgh = new List<float>();
		List<Vector3> aov1 = new List<Vector3>();
		List<Vector3> aov2 = new List<Vector3>();
		List<Vector3> agv = new List<Vector3>();
		List<float> aoh1 = new List<float>();
		List<float> aoh2 = new List<float>();
		List<float> agh = new List<float>();
		List<Vector3> lov1 = new List<Vector3>();
		List<Vector3> lov2 = new List<Vector3>();
		List<float> loh1 = new List<float>();
		List<float> loh2 = new List<float>();
		bool case20ofdisplay;
		UIText weapontext;
		int removestufftimer;
		int ttime = -2;
		int mtime = -2;
		/// <summary>
		/// Story character index captured when the menu opens: 0 Michael, 1 Trevor, 2 Franklin.
		/// </summary>
		int menucharacter = -2;
		WeaponHash gun;
		bool gf = false;
		/// <summary>
		/// Index into selectweapon's table. The equip loops and the menu share it, so the menu
		/// opens on whatever value the last loop or the last menu visit left.
		/// </summary>
		int weaponindex = 0;
		Prop cashprop2;
		private int tohostages;
		private Prop depobocprop222;
		private Blip objblip222;
		private Prop depobocprop;
		bool ownscard;
		private UIText ttx;
		private int price;
		private UIText timerx;
		/// <summary>
		/// Most recent ped from spawnpedtolist. blockflee and the vendor setup in state 0 act on
		/// it, so they must run right after each spawn.
		/// </summary>
		private Ped tped;
		private Ped tped2;
		private Ped tped3;
		private Vehicle tveh2;
		private Vehicle tveh3;
		private int pedtrollyindex1;
		private int pedtrollyindex2;
		private int pedtrollyindexc;
		private Vector3 pedtrollypos;
		private float pedtrollyrot;
		private int pedlootindex;
		private Ped looter;
		private Prop pedloottrollyprop;
		Ped tped4;
		Ped tped5;
		Ped tped6;
		Ped tped7;
		Prop bagprop2;
		Prop handcashprop;
		Prop handcashpropasd2;
		Vehicle tveh4;
		Vehicle tveh5;
		string vaultcontstring22;
		string grabbers2;
		int pldt;
		Blip vlb5;
		float gr;

		/// <summary>
		/// Per-frame state machine. 0 equips saved weapons and spawns vendors, 1 waits near a
		/// vendor, 2 builds the menu, 3 runs the menu, and 4 does nothing.
		/// </summary>
		private void onTick(object sender, EventArgs e) {
			// speechdeadline is a game time set by Displayhelp. Once it passes, player speech is
			// switched back on and the deadline is cleared to -1.
			if(speechdeadline != -1) {
				// Strictly greater, so speech comes back on the first frame after the deadline has
				// passed.
				if(Game.GameTime > speechdeadline) {
					speechdeadline = -1;
					Function.Call(Hash.STOP_PED_SPEAKING, Game.Player.Character, false);
				}
			}

			// These exits apply only while the menu is open (state of 2 or more). Reload closes the
			// menu and gives control back to the player.
			if(state > 1) {
				// Checked before the switch, so closing takes effect in the same frame; the labels
				// vanish because only state 3 draws them.
				if(Game.IsControlJustPressed(2, GTA.Control.Reload)) {
					Game.Player.CanControlCharacter = true;
					state = 1;
				}
				// On death the menu closes and this script then blocks for 20 seconds in
				// Script.Wait, so none of its other per-frame work runs in that time.
				if(Game.Player.Character.IsDead) {
					state = 1;
					Game.Player.CanControlCharacter = true;
					Script.Wait(20000);
				}
			}

			// state is also used as the loop counter in the equip loops below. That is why each of
			// those loops sets state back to 1 afterwards: otherwise the state would be left at 36,
			// which matches no case.
			switch(state) {
				case 0:
					// Makes the equip loop below run; state 1 re-equips through its own loop
					// without this flag.
					tbool1 = true;

					// Story models map to fixed sections. Any other model uses the NPC Weapons
					// setting: 0, 1 or 2 picks a section, and any other number leaves
					// weaponsection as it was. A missing or non-numeric setting makes int.Parse
					// throw.
					if(Game.Player.Character.Model == "player_zero") {
						weaponsection = "Michael";
					} else if(Game.Player.Character.Model == "player_two") {
						weaponsection = "Trevor";
					} else if(Game.Player.Character.Model == "player_one") {
						weaponsection = "Franklin";
					} else {
						switch(int.Parse(Read("NPC Weapons", "Settings"))) {
							case 0:
								weaponsection = "Michael"; break;
							case 1:
								weaponsection = "Trevor"; break;
							case 2:
								weaponsection = "Franklin"; break;
						}
					}

					// Remembered so that state 1 can notice a character switch and re-equip from
					// the new section.
					lastmodel = Game.Player.Character.Model;

					if(tbool1) {
						// Indexes 0 to 35 are each looked up; a weapon whose key holds exactly 1
						// is given with 999 rounds without switching to it, then its saved
						// attachments are applied. The key must exist and be numeric, or int.Parse
						// throws.
						for(state = 0; state < 36; state++) {
							weaponindex = state;
							selectweapon();

							if(int.Parse(Read(selectedweapon.ToString(), weaponsection)) == 1) {
								Game.Player.Character.Weapons.Give(selectedweapon, 999, false, true);
								applyweaponcomponents();
							}
						}
					}

					// Both dictionaries that pickvendoranimation can choose are requested before
					// any vendor plays an animation.
					Function.Call(Hash.REQUEST_ANIM_DICT, "missheistpaletoscoresetup_setup2");
					Function.Call(Hash.REQUEST_ANIM_DICT, "missmic_4premierjimwaitbef_prem");

					// Only the exact value 1 disables the stands; a missing key reads as empty, so
					// the stands spawn by default.
					disablevendors = Read("Disable High End Apartment Interaction Prompts", "Settings") == "1";

					if(!disablevendors) {
						
					// Each stand is three entities: a frozen base crate at a world position and
					// heading, a second crate attached 2.4 units along the base crate's X axis and
					// turned -90 degrees, and a vendor attached on top. The blocks below repeat
					// this pattern, each with its own position and heading.
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(-1369.09f, -453.2906f, 33.4455f), new Vector3(0.0f, 0.0f, -23.2884f), true, true, proplist);
					// spawnedprop is overwritten by every spawn, so the base crate has to be
					// captured here, before the second crate replaces it.
					Prop crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					// Attaching with a local offset makes the second crate follow the base crate's
					// rotation, so one heading value per stand orients the whole setup.
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					// The vendor is created at the origin and placed by the attachment below, 1
					// unit along X and 1 unit up from the base crate.
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(1f, 0, 1f), new Vector3(0,0, -90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					// Loops the chosen idle with no end (-1 duration). vaultcontstring and
					// vaultcontstring2 were just set by pickvendoranimation, so these two calls
					// must stay in this order.
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					// Zero hearing and seeing ranges, together with blockflee, keep the vendor
					// from noticing the player or nearby events through sight or sound.
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					// Sprite 910 is passed as a raw number cast to BlipSprite; short range shows
					// the blip on the minimap only when the player is near.
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;

						// The same crate variable is reassigned for each stand, so every vendor is
						// attached to its own stand's base crate.
						spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(-1319.366f, -775.0715f, 18.875f), new Vector3(0.0f, 0.0f, 145.821f), true, true, proplist);
						crate = spawnedprop;
						spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
						spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
						spawnedprop.HasCollision = true;
						
						spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
						tped.AttachTo(crate, 0, new Vector3(1f, 0, 1f), new Vector3(0,0, -90f));
						tped.IsInvincible = true;
						tped.HasCollision = true;
						tped.IsInvincible = true;
						pickvendoranimation();
						tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
						Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
						Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
						blockflee();
						tped.AddBlip();
						tped.CurrentBlip.Sprite = (BlipSprite)910;
						tped.CurrentBlip.Name = "Weapon Market";
						tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(-676.525f, -1503.37f, 4.3733f), new Vector3(0.0f, 0.0f, 24.7717f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(1f, 0, 1f), new Vector3(0,0, -90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
				    spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(-17.1098f, -1273.23f, 28.2025f), new Vector3(0.0f, 0.0f, -41.9391f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(1f, 0, 1f), new Vector3(0,0, -90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(465.6494f, -730.9235f, 26.3077f), new Vector3(0.0f, 0.0f, 9.9985f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(1f, 0, 1f), new Vector3(0,0, -90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(890.9734f, -922.204f, 25.2605f), new Vector3(0.0f, 0.0f, 8.6127f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					// From this stand on, the vendor sits 0.7 units along X and is turned +90
					// degrees instead of 1 unit and -90 degrees, so it faces the opposite way on
					// its crate.
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(1834.0469f, -1177.451f, 90.1716f), new Vector3(0.0f, 0.0f, -177.3f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(662.6867f, 269.4327f, 101.6569f), new Vector3(0.0f, 0.0f, 158.196f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(1590.9739f, 3581.9087f, 34.3109f), new Vector3(0.0f, 0.0f, 25.7614f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(1339.023f, 4311.533f, 36.9338f), new Vector3(0.0f, 0.0f, -176.1682f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(-59.9908f, 6392.1846f, 30.3999f), new Vector3(0.0f, 0.0f, -46.8879f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(1434.8531f, 6353.8804f, 22.8942f), new Vector3(0.0f, 0.0f, 127.1165f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
					
					spawnproptolist("h4_prop_h4_crates_full_01a", new Vector3(-850.2151f, 5407.3325f, 33.5384f), new Vector3(0.0f, 0.0f, -164.8901f), true, true, proplist);
					crate = spawnedprop;
					spawnproptolist("ex_prop_crate_closed_sc", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), true, true, proplist);
					spawnedprop.AttachTo(crate, 0, new Vector3(2.4f, 0.0f, 0.0f), new Vector3(0,0, -90f));
					spawnedprop.HasCollision = true;
						
					spawnpedtolist(vendorpedmodelname(), new Vector3(0f, 0f, 0f), 0f);
					tped.AttachTo(crate, 0, new Vector3(0.7f, 0, 1f), new Vector3(0,0, 90f));
					tped.IsInvincible = true;
					tped.HasCollision = true;
					tped.IsInvincible = true;
					pickvendoranimation();
					tped.Task.PlayAnimation(vaultcontstring, vaultcontstring2, 1.0f, -1, AnimationFlags.Loop);
					Function.Call(Hash.SET_PED_HEARING_RANGE, tped, 0);
					Function.Call(Hash.SET_PED_SEEING_RANGE, tped, 0);
					blockflee();
					tped.AddBlip();
					tped.CurrentBlip.Sprite = (BlipSprite)910;
					tped.CurrentBlip.Name = "Weapon Market";
					tped.CurrentBlip.IsShortRange = true;
						
						// Runs once, after every stand exists: each vendor in pedlist still in the
						// world gets 180 degrees added to its heading, for example 30 becomes 210.
						foreach(Ped vendor in pedlist) {
							if(Function.Call<bool>(Hash.DOES_ENTITY_EXIST, vendor)) {
								vendor.Heading += 180f;
							}
						}
					}

                    // The state is reset here because the equip loop above leaves state at 36.
                    state = 1;
                    tbool1 = false;
                    break;
                case 1:
					// The model comparison catches a character switch. The new section is resolved
					// as in state 0 and that character's saved weapons are given; weapons from the
					// previous character are not removed here.
					if(Game.Player.Character.Model != lastmodel) {
						lastmodel = Game.Player.Character.Model;

						if(Game.Player.Character.Model == "player_zero") {
							weaponsection = "Michael";
						} else if(Game.Player.Character.Model == "player_two") {
							weaponsection = "Trevor";
						} else if(Game.Player.Character.Model == "player_one") {
							weaponsection = "Franklin";
						} else {
							switch(int.Parse(Read("NPC Weapons", "Settings"))) {
								case 0:
									weaponsection = "Michael"; break;
								case 1:
									weaponsection = "Trevor"; break;
								case 2:
									weaponsection = "Franklin"; break;
							}
						}

						for(state = 0; state < 36; state++) {
							weaponindex = state;
							selectweapon();

							if(int.Parse(Read(selectedweapon.ToString(), weaponsection)) == 1) {
								Game.Player.Character.Weapons.Give(selectedweapon, 999, false, true);
								applyweaponcomponents();
							}
						}

						state = 1;
					}

					if(!disablevendors) {

						foreach(Ped vendor in pedlist) {
							if(Function.Call<bool>(Hash.DOES_ENTITY_EXIST, vendor)) {
								// Within 1.7 units the prompt is shown on every frame, and each
								// Displayhelp call pushes the speech deadline 2000 ms forward, so
								// speech stays off while the player stands there.
								if(Game.Player.Character.Position.DistanceTo(vendor.Position) < 1.7f) {
									Displayhelp("Press ~INPUT_CONTEXT~ to purchase weapons.");
									// Context is only checked inside the range test, so the key
									// opens the menu only beside a vendor.
									if(Game.IsControlJustPressed(2, GTA.Control.Context)) {
										// menucharacter records which story character opened the
										// menu so that a purchase is saved to that character's
										// section. For any other model, it keeps whatever value it
										// last had, which starts at -2 and matches no section.
										if(Game.Player.Character.Model == "player_zero") {
											menucharacter = 0;
										} else if(Game.Player.Character.Model == "player_two") {
											menucharacter = 1;
										} else if(Game.Player.Character.Model == "player_one") {
											menucharacter = 2;
										}

										// Control is taken away while the menu is open; the Reload
										// and death checks at the top of onTick give it back.
										state = 2;
										Game.Player.CanControlCharacter = false;
										Game.Player.Character.Task.LookAt(vendor);
										vendor.Task.LookAt(Game.Player.Character);
									}
								}
							}
						}
					}

					break;
				case 2:
					// weaponindex is the menu's weapon. Its value from the last equip loop, 35,
					// carries into here.
					selectweapon();
					// The label uses the enum name of the hash; a value that WeaponHash does not
					// name would show as a number.
					vaultcontstring = selectedweapon.ToString();
					
					// price is shown on the Buy row. The purchase branch below checks and deducts
					// the same amount, 10000, so the values must be changed together.
					price = 10000;
					// New UIText objects are built on every pass through state 2, so stepping
					// through weapons replaces the labels rather than editing them. The three rows
					// sit 37 pixels apart at x 230, centred.
					weapontext = new UIText("Weapon: " + vaultcontstring, new Point(230, 93), 0.6f, Color.White, GTA.Font.ChaletLondon, true, true, true);
					weapontext.Enabled = true;
					customizetext = new UIText("Customize", new Point(230, 130), 0.5f, Color.White, GTA.Font.ChaletLondon, true, true, true);
					customizetext.Enabled = true;
					buytext = new UIText("Buy: $" + price.ToString(), new Point(230, 167), 0.5f, Color.White, GTA.Font.ChaletLondon, true, true, true);
					buytext.Enabled = true;

					// menurow is the highlighted row: 0 is the weapon name, 1 is Customize and 2
					// is Buy. The highlighted row is drawn at scale 0.6 and the others at 0.5.
					state = 3; menurow = 0;
					// Clearing the step flags keeps a Right or Left press already handled from
					// stepping the index again.
					stepweapon = false;
					tbool1 = false;
					
					break;
				case 3:
					// DisableControlThisFrame lasts one frame, so both controls are disabled again
					// on every frame the menu runs, keeping the phone and the character wheel from
					// opening over it.
					Game.DisableControlThisFrame(2, GTA.Control.PhoneUp);
					Game.DisableControlThisFrame(2, GTA.Control.CharacterWheel);
					// Repeated each frame to keep the prompt on screen while the menu is open.
					UI.ShowHelpMessage("Use ~INPUT_FRONTEND_LEFT~~INPUT_FRONTEND_RIGHT~ to cycle through the options. Use ~INPUT_SCRIPT_PAD_DOWN~~INPUT_SCRIPT_PAD_UP~ to scroll up and down. ~INPUT_RELOAD~ to leave.");

					buytext.Draw();
					weapontext.Draw();

					// Black bars are centred at 15% and 25% of screen height behind the labels;
					// they appear only once the timerbars dictionary has loaded.
					DrawMenuBar(0.12f, 0.15f);
					DrawMenuBar(0.12f, 0.25f);

					// Down moves 0 to 2, 1 to 2 and 2 to 0, setting the old row's scale to 0.5 and
					// the new row's to 0.6. Starting from row 0, pressing Down gives 2, then 0,
					// then 2.
					if(Game.IsControlJustPressed(2, GTA.Control.ScriptPadDown)) {
						Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_MINI_GAME_SOUNDSET", 1);
						Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_MINI_GAME_SOUNDSET", 1);

						switch(menurow) {
							case 0:
								weapontext.Scale = 0.5f; buytext.Scale = 0.6f; menurow = 2; break;
							case 1:
								customizetext.Scale = 0.5f; buytext.Scale = 0.6f; menurow = 2; break;
							case 2:
								buytext.Scale = 0.5f; weapontext.Scale = 0.6f; menurow = 0; break;
						}
					}

					// Up moves 0 to 2, 1 to 0 and 2 to 0. From row 0, Up gives 2 and then 0, so Up
					// and Down both alternate between the weapon row and the Buy row.
					if(Game.IsControlJustPressed(2, GTA.Control.ScriptPadUp)) {
						Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_MINI_GAME_SOUNDSET", 1);
						Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_MINI_GAME_SOUNDSET", 1);

						switch(menurow) {
							case 0:
								weapontext.Scale = 0.5f; buytext.Scale = 0.6f; menurow = 2; break;
							case 1:
								customizetext.Scale = 0.5f; weapontext.Scale = 0.6f; menurow = 0; break;
							case 2:
								buytext.Scale = 0.5f; weapontext.Scale = 0.6f; menurow = 0; break;
						}
					}

					// Right and Left set stepweapon and tbool1 (true for Right). The weapon index
					// is stepped just below.
					if(Game.IsControlJustPressed(2, GTA.Control.FrontendRight)) {
						stepweapon = true;
						tbool1 = true;
					}

					if(Game.IsControlJustPressed(2, GTA.Control.FrontendLeft)) {
						stepweapon = true;
						tbool1 = false;
					}

					// weaponindex moves by one within 0 to 35, the range the equip loops load back,
					// and wraps at both ends. State 2 then rebuilds the menu for the new weapon.
					if(stepweapon) {
						// Example: at 35, Right gives 36, which wraps to 0; at 0, Left gives -1,
						// which wraps to 35.
						if(tbool1) {
							weaponindex++;
							if(weaponindex > 35) weaponindex = 0;
						} else {
							weaponindex--;
							if(weaponindex < 0) weaponindex = 35;
						}
						// State 2 runs on the next frame and rebuilds the labels. An Accept
						// pressed on this same frame is still handled below with the new
						// weaponindex.
						state = 2;
					}

					// Accept does nothing while the weapon-name row (menurow 0) is highlighted.
					// Only the Customize and Buy rows act on it.
					if(menurow != 0) {
						// Any of three controls confirms; each is checked with
						// IsControlJustPressed, so holding one acts only once.
						if(Game.IsControlJustPressed(2, GTA.Control.FrontendAccept) || Game.IsControlJustPressed(2, GTA.Control.ScriptRDown) || Game.IsControlJustPressed(2, GTA.Control.Sprint)) {
							Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_MINI_GAME_SOUNDSET", 1);
							Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "SELECT", "HUD_MINI_GAME_SOUNDSET", 1);

							// Customize works only for an owned weapon. It relabels the rows and,
							// within this same branch, sets state to 4 and then back to 3, so the
							// next frame runs state 3 again with the new labels.
							if(menurow == 1) {
								selectweapon();

								if(Game.Player.Character.Weapons.HasWeapon(selectedweapon)) {
									state = 4;
									weapontext = new UIText("Suppressor: " + vaultcontstring, new Point(230, 93), 0.6f, Color.White, GTA.Font.ChaletLondon, true, true, true);
									weapontext.Enabled = true;
									customizetext = new UIText("Grip: " + vaultcontstring2, new Point(230, 130), 0.5f, Color.White, GTA.Font.ChaletLondon, true, true, true);
									customizetext.Enabled = true;
									buytext = new UIText("Scope: " + price.ToString(), new Point(230, 167), 0.5f, Color.White, GTA.Font.ChaletLondon, true, true, true);
									buytext.Enabled = true;

									state = 3; menurow = 0;
									stepweapon = false;
									tbool1 = false;
								} else {
									UI.Notify("You don't own this weapon.");
								}
							} else {
								selectweapon();

								// A weapon that is already held is not sold again, so the player
								// is never charged twice for it, and none is sold for less than
								// its price.
								if(Game.Player.Character.Weapons.HasWeapon(selectedweapon)) {
									UI.Notify("You already own this weapon.");
								} else if(Game.Player.Money < 10000) {
									UI.Notify("You don't have enough money.");
								} else {
									// Money is taken before the weapon is given, and the check
									// above keeps the balance at 0 or more. Example: with $12,500
									// the player is left with $2,500.
									Game.Player.Money -= 10000;
									Game.Player.Character.Weapons.Give(selectedweapon, 999, false, true);

									// The section is picked from menucharacter, set when the menu
									// was opened, not from the current model. With menucharacter
									// at -2, the section resolved in state 0 or 1 is used instead.
									switch(menucharacter) {
										case 0:
											weaponsection = "Michael"; break;
										case 1:
											weaponsection = "Trevor"; break;
										case 2:
											weaponsection = "Franklin"; break;
									}

									// Marks the weapon as owned under the chosen section; state 0
									// and state 1 read the same key back when they equip saved
									// weapons.
									Write(selectedweapon.ToString(), "1", weaponsection);
								}
							}
						}
					}

					break;
				case 4:
					break;
			}
		}

		/// <summary>
		/// Draws a black timer-bar sprite centred at the given screen fractions, 0.21 wide and 0.04
		/// high, rotated 180 degrees and coloured white. While the timerbars dictionary is not
		/// loaded it is requested instead, so nothing is drawn until a later frame.
		/// </summary>
		private void DrawMenuBar(float spriteX = 0.85f, float spriteY = 0.97f)
		{
			Function.Call<Vector3>(Hash.GET_TEXTURE_RESOLUTION, "timerbars", "all_black_bg");
			float sizeX = 0.21f;
			float sizeY = 0.04f;
			float rotation = 180.0f;
			Color uicolor = Color.White;

			if(Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, "timerbars")) {
				Function.Call(Hash.DRAW_SPRITE, "timerbars", "all_black_bg", spriteX, spriteY, sizeX, sizeY,
							rotation, uicolor.R, uicolor.G, uicolor.B, uicolor.A);
			} else {
				Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, "timerbars", false);
			}
		}

		/// <summary>
		/// Maps weaponindex to a weapon hash. A weaponindex outside 0 to 36 leaves selectedweapon
		/// unchanged. The INI keys are the ToString names of these hashes, so reordering this table
		/// keeps the saved data valid.
		/// </summary>
		private void selectweapon() {
			switch(weaponindex) {
				case 0:
					selectedweapon = (WeaponHash)940833800u; break;
				case 1:
					selectedweapon = (WeaponHash)1703483498u; break;
				case 2:
					selectedweapon = (WeaponHash)3219281620u; break;
				case 3:
					selectedweapon = (WeaponHash)3415619887u; break;
				case 4:
					selectedweapon = (WeaponHash)2548703416u; break;
				case 5:
					selectedweapon = (WeaponHash)2939590305u; break;
				case 6:
					selectedweapon = (WeaponHash)727643628u; break;
				case 7:
					selectedweapon = (WeaponHash)2441047180u; break;
				case 8:
					selectedweapon = (WeaponHash)3684886537u; break;
				case 9:
					selectedweapon = (WeaponHash)1470379660u; break;
				case 10:
					selectedweapon = (WeaponHash)465894841u; break;
				case 11:
					selectedweapon = (WeaponHash)2024373456u; break;
				case 12:
					selectedweapon = (WeaponHash)350597077u; break;
				case 13:
					selectedweapon = (WeaponHash)961495388u; break;
				case 14:
					selectedweapon = (WeaponHash)4208062921u; break;
				case 15:
					selectedweapon = (WeaponHash)2636060646u; break;
				case 16:
					selectedweapon = (WeaponHash)3347935668u; break;
				case 17:
					selectedweapon = (WeaponHash)3520460075u; break;
				case 18:
					selectedweapon = (WeaponHash)1924557585u; break;
				case 19:
					selectedweapon = (WeaponHash)3686625920u; break;
				case 20:
					selectedweapon = (WeaponHash)1198256469u; break;
				case 21:
					selectedweapon = (WeaponHash)1432025498u; break;
				case 22:
					selectedweapon = (WeaponHash)94989220u; break;
				case 23:
					selectedweapon = (WeaponHash)1171102963u; break;
				case 24:
					selectedweapon = (WeaponHash)177293209u; break;
				case 25:
					selectedweapon = (WeaponHash)1853742572u; break;
				case 26:
					selectedweapon = (WeaponHash)3676729658u; break;
				case 27:
					selectedweapon = (WeaponHash)3056410471u; break;
				case 28:
					selectedweapon = (WeaponHash)62870901u; break;
				case 29:
					selectedweapon = (WeaponHash)3126027122u; break;
				case 30:
					selectedweapon = (WeaponHash)406929569u; break;
				case 31:
					selectedweapon = (WeaponHash)4159824478u; break;
				case 32:
					selectedweapon = (WeaponHash)2285322324u; break;
				case 33:
					selectedweapon = (WeaponHash)2526821735u; break;
				case 34:
					selectedweapon = (WeaponHash)2228681469u; break;
				case 35:
					selectedweapon = (WeaponHash)1785463520u; break;
				case 36:
					selectedweapon = (WeaponHash)4272043364u; break;
			}
		}

		/// <summary>
		/// Acts on tped, the last spawned ped: clears its flee attributes, sets combat attribute
		/// 17, blocks non-temporary events so it ignores ambient reactions, and turns ragdoll off.
		/// </summary>
		private void blockflee() {
			Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, tped, 0, 0);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, tped, 17, 1);
			Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, tped, 0, 0);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, tped, 17, 1);
			Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, tped, true);
			Function.Call(Hash.SET_PED_CAN_RAGDOLL, tped, false);
		}

		/// <summary>
		/// Shows a help prompt and mutes player speech for 2000 ms. The next frames see
		/// speechdeadline and switch speech back on once that time has passed.
		/// </summary>
		private void Displayhelp(string text) {
			Function.Call(Hash.STOP_PED_SPEAKING, Game.Player.Character, true);
			speechdeadline = Game.GameTime + 2000;
			Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
			Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
			Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);
		}

		/// <summary>
		/// Creates a blip at pos and leaves it in objblip for the caller to adjust further; when
		/// addtolist is set, l2 picks between objblips and objblips2.
		/// </summary>
		private void spawnblip(Vector3 pos, string name, int sprite, BlipColor color, bool isshortrange, bool showroute, bool addtolist, List<Blip> list) {
			objblip = World.CreateBlip(pos);

			// sprite is a raw number cast to BlipSprite, so values the enum does not name still
			// pass through.
			objblip.Sprite = (BlipSprite)sprite;
			objblip.Color = color;
			objblip.Name = name;
			objblip.ShowRoute = showroute;
			objblip.IsShortRange = isshortrange;

			if(addtolist) {
				if(l2) {
					objblips2.Add(objblip);
				} else {
					objblips.Add(objblip);
				}
			}
		}

		/// <summary>
		/// Blocks the script until the model has loaded and the prop exists. A model that is
		/// invalid or not in the game archives spawns nothing, and spawnedprop keeps its previous
		/// value.
		/// </summary>
		private void spawnproptolist(string modelname, Vector3 pos, Vector3 rot, bool freeze, bool collision, List<Prop> list, bool placeonground = false) {
			Model propmodel = new Model(modelname);
			// Request with a 10000 ms timeout starts the load; the loop below then waits in 50 ms
			// steps with no upper limit.
			propmodel.Request(10000);

			if(propmodel.IsValid && propmodel.IsInCdImage) {
				spawnedprop = null;

				while(!propmodel.IsLoaded) {
					Script.Wait(50);
				}

				spawnedprop = World.CreateProp(propmodel, pos, rot, false, placeonground);

				// A second wait without limit: the script stays in this loop until the game
				// reports that the prop exists.
				while(!Function.Call<bool>(Hash.DOES_ENTITY_EXIST, spawnedprop)) {
					Script.Wait(50);
				}

				spawnedprop.HasCollision = collision;

				if(nextnocollision) {
					spawnedprop.HasCollision = false;
				}

				spawnedprop.FreezePosition = freeze;
				// A draw distance of 999 keeps the props visible from far away.
				spawnedprop.LodDistance = 999;
				proplist.Add(spawnedprop);
			}
		}

		/// <summary>
		/// Both placeholder names, tmh and tmh2, resolve to the model stored in tmh. Loading waits
		/// at most 50 + 50 + 50 + 2000 = 2150 ms, after which the ped is created whether or not the
		/// model reports loaded. With an invalid model nothing is created and tped keeps its
		/// previous ped.
		/// </summary>
		private void spawnpedtolist(string modelname, Vector3 pos, float heading) {
			if(modelname == "tmh") {
				modelname = tmh;
			}

			if(modelname == "tmh2") {
				modelname = tmh;
			}

			Model pedmodel = new Model(modelname);
			pedmodel.Request(10000);

			if(pedmodel.IsValid && pedmodel.IsInCdImage) {
				if(!pedmodel.IsLoaded) Script.Wait(50);
				if(!pedmodel.IsLoaded) Script.Wait(50);
				if(!pedmodel.IsLoaded) Script.Wait(50);
				if(!pedmodel.IsLoaded) Script.Wait(2000);

				// Callers in state 0 pass the origin and a heading of 0 because the attachment
				// that follows sets the real placement.
				Ped spawned = World.CreatePed(pedmodel, pos, heading);

				// Waits without limit until the game reports the ped exists.
				while(!Function.Call<bool>(Hash.DOES_ENTITY_EXIST, spawned)) {
					Script.Wait(50);
				}

				// Each vendor gets a random outfit, becomes tped and joins pedlist, in that order.
				spawned.RandomizeOutfit();
				tped = spawned;
				pedlist.Add(tped);
			}
		}

		/// <summary>
		/// Re-applies the saved attachments for selectedweapon from the section in
		/// weaponsection. For each slot, 0 means none and 1 or higher picks an entry from that
		/// slot's table. All five keys must hold numbers, or the parse throws.
		/// </summary>
		private void applyweaponcomponents() {
			// One ComponentChoice is reused for the four slots; each Read overwrites its index
			// before the matching hash table is consulted.
			ComponentChoice choice;
			string weaponname = selectedweapon.ToString();

			choice.index = int.Parse(Read(weaponname + " Suppressor", weaponsection));
			if(choice.index > 0) {
				// Example: a saved Suppressor value of 2 maps through suppressorhash to its second
				// entry; a value past the table's end maps to 0.
				Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, Game.Player.Character, (uint)selectedweapon, suppressorhash(ref choice));
			}

			choice.index = int.Parse(Read(weaponname + " Grip", weaponsection));
			if(choice.index > 0) {
				Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, Game.Player.Character, (uint)selectedweapon, griphash(ref choice));
			}

			choice.index = int.Parse(Read(weaponname + " Scope", weaponsection));
			if(choice.index > 0) {
				Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, Game.Player.Character, (uint)selectedweapon, scopehash(ref choice));
			}

			choice.index = int.Parse(Read(weaponname + " Magazine", weaponsection));
			if(choice.index > 0) {
				Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, Game.Player.Character, (uint)selectedweapon, magazinehash(ref choice));
			}

			// Tint is applied whatever its value, including 0, so this key must exist and hold a
			// number like the others.
			Function.Call(Hash.SET_PED_WEAPON_TINT_INDEX, Game.Player.Character, (uint)selectedweapon, int.Parse(Read(weaponname + " Tint", weaponsection)));
		}

		/// <summary>
		/// Picks a vendor model from the game's random integer native called with bounds 0 and 5; a
		/// result that matches no case gives null.
		/// </summary>
		internal static string vendorpedmodelname() {
			switch(Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 5)) {
				case 0:
					return "a_m_m_prolhost_01";
				case 1:
					return "a_m_m_soucent_02";
				case 2:
					return "a_m_o_ktown_01";
				case 3:
					return "a_m_y_business_03";
				case 4:
					return "a_m_y_business_02";
				case 5:
					return "a_m_y_smartcaspat_01";
			}

			return null;
		}

		/// <summary>
		/// Sets the dictionary and clip the next vendor will loop: the dictionary goes into
		/// vaultcontstring and the clip into vaultcontstring2. The random bounds passed are 0 and
		/// 3.
		/// </summary>
		private void pickvendoranimation() {
			switch(Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3)) {
					case 0:
						vaultcontstring = "missheistpaletoscoresetup_setup2";
						vaultcontstring2 = "cops_response_waitloop_bank_clerk3";
						break;

					case 1:
						vaultcontstring = "missheistpaletoscoresetup_setup2";
						vaultcontstring2 = "cops_response_waitloop_bank_clerk2";
						break;

					case 2:
						vaultcontstring = "missheistpaletoscoresetup_setup2";
						vaultcontstring2 = "cops_response_waitloop_bank_manager";
						break;

					case 3:
						vaultcontstring = "missmic_4premierjimwaitbef_prem";
						vaultcontstring2 = "wait_base";
						break;
			}
		}

		/// <summary>
		/// Maps a saved slot number to a component hash; 0, negative numbers and numbers past the
		/// last case give 0.
		/// </summary>
		private static uint suppressorhash(ref ComponentChoice choice) {
			switch(choice.index) {

				case 1:
					return 3271853210u;
				case 2:
					return 1709866683u;
				case 3:
					return 2805810788u;
				case 4:
					return 2205435306u;
				case 5:
					return 3859329886u;
				case 6:
					return 2890063729u;
				case 7:
					return 2466764538u;
				default:
					return 0u;
			}
		}

		/// <summary>
		/// Only 1 and 2 have entries; any other number falls out of the switch and returns 0.
		/// </summary>
		private static uint griphash(ref ComponentChoice choice) {
			switch(choice.index) {

				case 1:
					return 202788691u;
				case 2:
					return 2637152041u;
			}

			return 0u;
		}

		/// <summary>
		/// Four scope choices, numbered 1 to 4; anything else gives 0.
		/// </summary>
		private static uint scopehash(ref ComponentChoice choice) {
			switch(choice.index) {

				case 1:
					return 2855028148u;
				case 2:
					return 1006677997u;
				case 3:
					return 3527687644u;
				case 4:
					return 437575698u;
				default:
					return 0u;
			}
		}

		/// <summary>
		/// Thirteen magazine choices, numbered 1 to 13; anything else gives 0.
		/// </summary>
		private static uint magazinehash(ref ComponentChoice choice) {
			switch(choice.index) {

				case 1:
					return 2971750299u;
				case 2:
					return 889808635u;
				case 3:
					return 3598405421u;
				case 4:
					return 3509242479u;
				case 5:
					return 4012669121u;
				case 6:
					return 4218476627u;
				case 7:
					return 2816286296u;
				case 8:
					return 1675665560u;
				case 9:
					return 1591132456u;
				case 10:
					return 634039983u;
				case 11:
					return 733837882u;
				case 12:
					return 2248057097u;
				case 13:
					return 1329061674u;
				default:
					return 0u;
			}
		}

		/// <summary>
		/// Holds one slot number read from the INI; it is passed by ref to the hash lookups, which
		/// only read it.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ComponentChoice {
			public int index;
		}

		bool cam8 = false;
		/// <summary>
		/// Last blip created by spawnblip.
		/// </summary>
		Blip objblip;
		Blip cokeb;
		Prop shootprop;
		Prop blp1;
		Prop blp2;
		Prop vlp1;
		Prop vlp2;
		Prop cashprop1;
		int playerentercasht1;
		int playerexitcasht1;
		Vehicle tveh;
		int totaltake;
		int lootcollected;
		bool enw = false;
		int wept;
		Blip termb;
		/// <summary>
		/// Result slot of spawnproptolist: the newest prop, which callers read right after each
		/// spawn before the next spawn replaces it.
		/// </summary>
		Prop spawnedprop = null;
		int enemctimer;
		bool isnz;
		int demoncoren = 0;
		int atime;
		int btime;
		int ctime;
		Prop cpdoor;
		Prop g2;
		Prop g3;
		bool g1f;
		bool g2f;
		bool g3f;
		bool vlooted;
		bool b1l;
		bool b2l;
		Vector3 outpos;
		Vector3 drinkp;
		bool uy;
		Prop vdoor;
		bool v1l;
		bool v2l;
		Prop rootprop;
		/// <summary>
		/// Model name substituted for the tmh and tmh2 placeholders in spawnpedtolist.
		/// </summary>
		string tmh;
		bool upstolen;
		Blip cashb;
		Blip sideb;
		Blip vl1b;
		Blip vl2b;
		Blip bl1b;
		Blip bl2b;
		Blip termoutb;
		bool vlspawned;
		string bmodel;
		int cccs;
		string endistext;
		string sidemodel;
		int wnt;
		int loc;
		int playerexittrollycasht2;
		string grabbers;
		bool cowering;
		bool tellopening;
		int bhacktime;
		float bz;
		int lobbyaitimer;
		bool ped1enabled;
		bool ped3enabled;
		int timer;
		bool pedsspawned;
		Ped copped;
		Blip plb;
		float outhed1;
		float outhed2;
		Prop dprop;
		int locat;
		int gtimer;
		Vehicle pchop;
		Vehicle usjetv;
		Ped driver;
		bool rsp;
		float xp;
		float yp;
		float zp;
		float zr;
		float yr;
		float xr;
		float dphase;
		float dspeed;
		Camera _maincam;
		/// <summary>
		/// Buy row label; state 2 builds it, and state 3 draws it and changes its scale.
		/// </summary>
		UIText buytext;
		int dnum;
		int curaptnum;
		string cpm;
		bool r2;
		Vector3 be;
		float bh;
		int cwt;
		Vector3 brv;
		float bf;
		Prop bp1;
		Vector3 laptv;
		float lapf;
		Prop tab;
		Prop wp;
		Prop wg;
		Vector3 wpos;
		bool disab = false;
		/// <summary>
		/// Set in state 0 from the "Disable High End Apartment Interaction Prompts" setting. True
		/// skips the vendor spawning block.
		/// </summary>
		private bool disablevendors = true;
		/// <summary>
		/// Model seen at the last check; state 1 compares it with the current model to detect a
		/// character switch.
		/// </summary>
		Model lastmodel;
		/// <summary>
		/// Weapon picked by the last selectweapon call. The equip loops, the menu and
		/// applyweaponcomponents all read it, so selectweapon must run before each use.
		/// </summary>
		WeaponHash selectedweapon;
	}
}
