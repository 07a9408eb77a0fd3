// Stand-in for the engine's services (UnityEngine, UnityEngine.SceneManagement): Time, Input set by
// the host, Debug, Application paths, PlayerPrefs kept in memory, scenes and Resources registered by
// the host, WWW on local files, JsonUtility handed on to System.Text.Json, and Social as a sign-in
// service with nobody signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {

	public static class Time {
		static double now, unscaledNow;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time => (float)now;
		public static float unscaledTime => (float)unscaledNow;
		public static float deltaTime { get; private set; }

		internal static void Advance(float dt) {
			deltaTime = dt * timeScale;
			now += deltaTime;
			unscaledNow += dt;
		}
	}

	public enum KeyCode { S, Escape, UpArrow, DownArrow, RightArrow, LeftArrow, Keypad1, Keypad2, Keypad3, Keypad4, Keypad6, Keypad7, Keypad8, Keypad9 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>The host sets these for the next frame; they are cleared after it.</summary>
	public static class Input {
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool mouseDown, mouseUp;
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];
		public static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		/// <summary>
		/// Only button 0 can report a press here, unlike Unity, which reports the other mouse
		/// buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;

		internal static void EndFrame() {
			keysDown.Clear();
			mouseDown = mouseUp = false;
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Application {
		/// <summary>A writable folder; the host sets it.</summary>
		public static string persistentDataPath = Path.GetTempPath();
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static void Quit() => Engine.quitRequested = true;
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => ints[key] = value;
		public static bool HasKey(string key) => ints.ContainsKey(key);
		public static void DeleteAll() => ints.Clear();
	}

	public static class Resources {
		public static T[] LoadAll<T>(string path) where T : Object =>
			Engine.resources.TryGetValue(path.Trim('/'), out List<GameObject> list) ? list.OfType<T>().ToArray() : new T[0];
	}

	/// <summary>Local paths and file:// URLs only; done at once.</summary>
	public class WWW {
		public bool isDone => true;
		public string text { get; }
		public WWW(string url) {
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			text = File.Exists(path) ? File.ReadAllText(path) : "";
		}
	}

	public static class JsonUtility {
		static readonly JsonSerializerOptions plain = new JsonSerializerOptions { IncludeFields = true };
		static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public static T FromJson<T>(string json) {
			try {
				return JsonSerializer.Deserialize<T>(json, plain);
			} catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}

		public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
	}

	/// <summary>A sign-in service with nobody signed in: every report fails.</summary>
	public static class Social {
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
		public static void ShowAchievementsUI() => Debug.Log("Social: nobody is signed in, no achievements to show");
		public static void ShowLeaderboardUI() => Debug.Log("Social: nobody is signed in, no leaderboard to show");
	}

	public static class LayerMask {
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Enemy" };
		/// <summary>
		/// Layer names come from this fixed table, unlike Unity, which reads the project's layer
		/// settings.
		/// </summary>
		public static int NameToLayer(string name) => Array.IndexOf(builtIn, name) is int i && name != "" ? i : -1;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute {
		/// <summary>
		/// The bounds are dropped here, unlike Unity, which keeps them in the attribute's min and
		/// max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
}

namespace UnityEngine.SceneManagement {

	public struct Scene {
		public string name;
		public int buildIndex;
	}

	public static class SceneManager {
		/// <summary>Takes effect at the end of the frame, or when the host next loads.</summary>
		public static void LoadScene(string name) => Engine.RequestLoad(name);
		public static void LoadScene(int buildIndex) => Engine.RequestLoad(buildIndex);
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene, buildIndex = Engine.activeSceneIndex };
	}
}
