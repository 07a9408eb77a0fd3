// The host's commands (README.md): each runs on the engine stand-in and returns what it printed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Do parses one line, acts on the engine through SceneManager, Input, SendMessage or reflection,
/// steps as many frames as the command needs, and returns everything written to Console meanwhile.
/// </summary>
public class Host {
	/// <summary>
	/// One frame is 1/60 s, and wait converts seconds to frames with it: wait 0.5 runs round(0.5 ×
	/// 60) = 30 frames.
	/// </summary>
	public const float Frame = 1f / 60f;
	public bool done;
	/// <summary>
	/// This holds the Engine.loads count seen after the previous Do. A scene change is then
	/// announced once, whether the load came from the command itself or from a script during a
	/// frame.
	/// </summary>
	int loads;

	public Host(string dataPath) {
		// The invariant culture makes float parsing in F, and the vectors printed by Describe, use
		// a dot as the decimal separator on every machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		// Register is guarded, so a second Host in the same process does not add the scenes twice.
		Scenes.Register();
	}

	/// <summary>Opens the first scene, as the engine would.</summary>
	public string Start() => Do("load ForceGame");

	/// <summary>
	/// Console output goes into a buffer for the whole command and is restored in finally, so an
	/// exception still leaves the real console in place. Errors become one "error:" line in the
	/// returned text instead of escaping.
	/// </summary>
	public string Do(string line) {
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			// A load requested by the command happens here. One frame then runs so the new scene's
			// Start methods and first Update finish before the output is returned.
			if (Engine.LoadPending())
				Frames(1);
		} catch (Exception e) {
			// Click calls methods through reflection, which wraps their exceptions in
			// TargetInvocationException, so the inner exception's message is the one printed.
			Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
		} finally {
			Console.SetOut(console);
		}
		if (Engine.loads != loads) {
			loads = Engine.loads;
			output.WriteLine("scene " + Engine.activeScene);
		}
		// Once Engine.quitRequested is set during the command, done stops Program's read loop from
		// asking for more lines.
		if (Engine.quitRequested) {
			done = true;
			output.WriteLine("the game quit");
		}
		return output.ToString();
	}

	/// <summary>
	/// This stops early once the game has asked to quit, so a long wait ends at the frame that
	/// quit.
	/// </summary>
	void Frames(int n) {
		for (int i = 0; i < n && !Engine.quitRequested; i++)
			Engine.Step(Frame);
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// Find returns the first non-destroyed object with that name, in creation order. A missing
	/// name throws, and Do turns that into an error line.
	/// </summary>
	static GameObject Find(string name) =>
		Engine.sceneObjects.FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("no object named " + name);

	void Run(string[] w) {
		// An empty line becomes the empty command and falls to the default case. A command missing
		// its argument throws IndexOutOfRangeException, which Do also reports.
		switch (w.Length == 0 ? "" : w[0]) {
		case "load":
			SceneManager.LoadScene(w[1]);
			break;
		case "click":
			Click(w[1], w.Length > 2 ? w[2] : null);
			break;
		case "tap":
			// A Toggle is flipped before OnMouseDown is sent, so handlers already see the new
			// isOn.
			Toggle toggle = Find(w[1]).GetComponent<Toggle>();
			if (toggle != null)
				toggle.isOn = !toggle.isOn;
			Find(w[1]).SendMessage("OnMouseDown");
			Console.WriteLine("tapped " + w[1]);
			break;
		case "key":
			// The key counts as held for one frame. Enum.Parse is case sensitive, so a misspelt
			// key name throws.
			Input.keysDown.Add(Enum.Parse<KeyCode>(w[1]));
			Frames(1);
			Console.WriteLine("pressed " + w[1]);
			break;
		case "swipe":
			// A swipe takes two frames: a press at (200, 200), then a release 100 pixels higher
			// for "up", or 100 lower for any other word.
			Input.mouseDown = true;
			Input.mousePosition = new Vector3(200, 200);
			Frames(1);
			Input.mouseUp = true;
			Input.mousePosition = new Vector3(200, w[1] == "up" ? 300 : 100);
			Frames(1);
			Console.WriteLine("swiped " + w[1]);
			break;
		case "put":
			// This only moves the object. No frame runs, so scripts and triggers see the new
			// position at the next wait, key or swipe.
			Find(w[1]).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4]));
			Console.WriteLine(Describe(Find(w[1])));
			break;
		case "wait":
			// Very short waits round down to nothing: wait 0.005 gives round(0.3) = 0 frames.
			Frames((int)Math.Round(F(w[1]) / Frame));
			Console.WriteLine("waited " + w[1] + " s");
			break;
		case "show":
			if (w.Length > 1)
				Console.WriteLine(Describe(Find(w[1])));
			else
				Show();
			break;
		// quit ends the session without running a frame.
		case "quit":
			done = true;
			break;
		default:
			Console.WriteLine("error: unknown command '" + string.Join(" ", w) + "'");
			break;
		}
	}

	static string Describe(GameObject g) =>
		g.name + ": position " + g.transform.position + " rotation " + g.transform.eulerAngles + (g.activeInHierarchy ? " active" : " inactive");

	/// <summary>
	/// Show lists only active objects, in creation order. A text's line breaks become " / " so each
	/// entry stays on one output line, and image fill amounts print with two decimals.
	/// </summary>
	static void Show() {
		Console.WriteLine("scene " + Engine.activeScene);
		foreach (GameObject g in Engine.sceneObjects.Where(g => g.activeInHierarchy)) {
			Text t = g.GetComponent<Text>();
			Image i = g.GetComponent<Image>();
			Toggle toggle = g.GetComponent<Toggle>();
			if (t != null && t.enabled)
				Console.WriteLine("text " + g.name + ": " + t.text.Replace("\n", " / "));
			if (i != null && i.enabled)
				Console.WriteLine("image " + g.name + ": " + i.fillAmount.ToString("0.00"));
			if (toggle != null)
				Console.WriteLine("toggle " + g.name + ": " + (toggle.isOn ? "on" : "off"));
		}
	}

	/// <summary>
	/// A UI button: the public method on the first active object with a component of that type,
	/// or else on the object of that name, with an int, float or string argument as it takes.
	/// </summary>
	static void Click(string target, string arg) {
		// The target is split at its last dot into an owner and a method, so "A.B.C" gives owner
		// "A.B" and method "C". With no dot, LastIndexOf gives -1, Math.Max keeps the Substring
		// length at 0, and the whole target becomes the method name.
		int dot = target.LastIndexOf('.');
		string owner = target.Substring(0, Math.Max(dot, 0)), method = target.Substring(dot + 1);
		Component[] all = Engine.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).ToArray();
		// A component's type name wins. Failing that, the object name is matched, but only on a
		// component whose type has a public method of that name.
		Component c = all.FirstOrDefault(x => x.GetType().Name == owner)
			?? all.FirstOrDefault(x => x.name == owner && x.GetType().GetMethod(method) != null)
			?? throw new ArgumentException("no active " + owner);
		// Only overloads taking no argument, or exactly one, are tried, in reflection order. If
		// the argument cannot be parsed as the parameter type, such as "abc" for an int,
		// FormatException moves on to the next overload.
		foreach (MethodInfo m in c.GetType().GetMethods().Where(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1))) {
			object[] args = null;
			if (arg != null) {
				try {
					args = new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
				} catch (FormatException) {
					continue;
				}
			}
			m.Invoke(c, args);
			Console.WriteLine("clicked " + target + (arg == null ? "" : " " + arg));
			return;
		}
		// This is reached when no overload with a matching parameter count accepted the argument.
		throw new ArgumentException("no method " + target + (arg == null ? "()" : "(" + arg + ")"));
	}
}
