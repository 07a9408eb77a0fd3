// What the saved scenes would hold: each builder makes a scene's objects and sets the fields the
// scripts read. Art and sound are blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// The first Register sets this flag so that any later call returns at once. AddScene appends,
	/// so a second pass would list every scene twice and add the obstacles again.
	/// </summary>
	static bool registered;

	/// <summary>The scenes in build order, and the Resources folder Obstacles.</summary>
	public static void Register() {
		if (registered)
			return;
		registered = true;
		Engine.AddScene("ForceGame", ForceGame);
		// The "00" format gives PL01 to PL05 (1 gives "01"). The build order makes ForceGame index
		// 0, the platform levels 1 to 5, CarChase 6, StealthGame 7 and RTRGame 8.
		for (int level = 1; level <= 5; level++)
			Engine.AddScene("PL" + level.ToString("00"), Platform);
		Engine.AddScene("CarChase", CarChase);
		Engine.AddScene("StealthGame", StealthGame);
		Engine.AddScene("RTRGame", RoofTop);
		// The obstacles are built here, before any scene is loaded, so nothing in them wakes.
		// AddResource then takes them out of the scene list.
		foreach (GameObject obstacle in Obstacles())
			Engine.AddResource("Obstacles", obstacle);
	}

	static Vector3 V(float x, float y, float z = 0) => new Vector3(x, y, z);

	/// <summary>
	/// The tag is set before the parent, and the parent before localPosition. Setting a parent
	/// keeps the world pose, so the given position is applied afterwards as an offset from that
	/// parent. SetActive comes last, and while a scene is being built it sends no OnEnable or
	/// OnDisable.
	/// </summary>
	static GameObject Obj(string name, Vector3 position = default, Transform parent = null, string tag = null, bool active = true) {
		GameObject g = new GameObject(name);
		if (tag != null)
			g.tag = tag;
		g.transform.parent = parent;
		g.transform.localPosition = position;
		g.SetActive(active);
		return g;
	}

	/// <summary>A panel shows its name as its caption.</summary>
	static GameObject Panel(string name, bool active = false, Transform parent = null) {
		GameObject panel = Obj(name, parent: parent, active: active);
		panel.AddComponent<Text>().text = name;
		return panel;
	}

	/// <summary>
	/// The text defaults to empty, so show prints such an object with nothing after its name.
	/// </summary>
	static Text Text(string name, string text = "", Transform parent = null, bool active = true) {
		Text t = Obj(name, parent: parent, active: active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Image(string name, Transform parent = null, bool active = true) => Obj(name, parent: parent, active: active).AddComponent<Image>();

	static BoxCollider Box(GameObject g, Vector3 size, Vector3 center = default, bool trigger = false) {
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = size;
		b.center = center;
		b.isTrigger = trigger;
		return b;
	}

	/// <summary>
	/// x and y offset the box from the object's origin: a height of 2 with y 1 puts its bottom edge
	/// on the origin.
	/// </summary>
	static BoxCollider2D Box2D(GameObject g, float width, float height, float x = 0, float y = 0, bool trigger = false) {
		BoxCollider2D b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(width, height);
		b.offset = new Vector2(x, y);
		b.isTrigger = trigger;
		return b;
	}

	/// <summary>
	/// All three mission HUDs start inactive, and the second HUD's four counters are inactive even
	/// within it. Only the third HUD's mission text gets a value here; the others start empty.
	/// </summary>
	static void ForceGame() {
		ForceGameManager fgm = Obj("ForceGameManager").AddComponent<ForceGameManager>();
		fgm.wheel = Obj("Wheel").transform;
		fgm.characterName = Text("CharacterName");
		fgm.missionHuds = new GameObject[3];
		Transform john = (fgm.missionHuds[0] = Obj("YashHud", active: false)).transform;
		fgm.johnMission = Text("YashMission", parent: john);
		fgm.johnC = Text("YashC", parent: john);
		fgm.johnD = Text("YashD", parent: john);
		fgm.johnE = Text("YashE", parent: john);
		Transform sona = (fgm.missionHuds[1] = Obj("MalhotraHud", active: false)).transform;
		fgm.sonaMission = Text("MalhotraMission", parent: sona);
		fgm.sonaC = Text("MalhotraCars", parent: sona, active: false);
		fgm.sonaT = Text("MalhotraMedipacks", parent: sona, active: false);
		fgm.sonaP = Text("MalhotraPowerDashes", parent: sona, active: false);
		fgm.sonaS = Text("MalhotraSlowDowns", parent: sona, active: false);
		Transform tahir = (fgm.missionHuds[2] = Obj("ShivHud", active: false)).transform;
		fgm.tahirMission = Text("ShivMission", "Collect the gems in the maze and keep off the bombs.", tahir);
		// The quit confirmation starts active, while the options panel holding the music and SFX
		// toggles starts hidden.
		fgm.quitThing = Panel("QuitConfirmation", true);
		fgm.optionThing = Panel("Options");
		fgm.music = Obj("Music", parent: fgm.optionThing.transform).AddComponent<Toggle>();
		fgm.sfx = Obj("SFX", parent: fgm.optionThing.transform).AddComponent<Toggle>();
		fgm.audioMusic = new AudioMixer { name = "MusicMixer" };
		fgm.audioSFX = new AudioMixer { name = "SFXMixer" };
	}
}
