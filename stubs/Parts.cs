// Stand-in for the engine's plain parts (UnityEngine, UnityEngine.UI, UnityEngine.Audio): animator,
// audio, renderers, camera, GUI textures and UI widgets. Nothing is drawn or heard: each keeps what
// the code sets, so the host's screen and the tests can read it. Art and sound are blank placeholders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo {
		/// <summary>Every state plays a blank placeholder clip of one second.</summary>
		public float length => 1f;
	}

	public class Animator : Behaviour {
		/// <summary>Every trigger set, in order.</summary>
		public List<string> triggers = new List<string>();
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public Dictionary<string, float> floats = new Dictionary<string, float>();
		public Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		public AnimatorUpdateMode updateMode;

		public void SetTrigger(string name) => triggers.Add(name);
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;
		public float GetLayerWeight(int layer) => layerWeights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1f : 0f;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();
		public void Rebind() {
			triggers.Clear();
			bools.Clear();
			floats.Clear();
		}
	}

	public class AudioClip : Object { }
	public class Sprite : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }
		bool paused;
		/// <summary>Every clip played once over the rest.</summary>
		public List<AudioClip> oneShots = new List<AudioClip>();

		public void Play() { isPlaying = true; paused = false; }
		public void PlayOneShot(AudioClip c) => oneShots.Add(c);
		public void Pause() { paused = isPlaying; isPlaying = false; }
		public void UnPause() { isPlaying |= paused; paused = false; }
		public void Stop() { isPlaying = paused = false; }
	}

	public class Renderer : Behaviour { }
	public class SpriteRenderer : Renderer { }
	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer {
		public List<Vector3> positions = new List<Vector3>();
		/// <summary>
		/// An index past the end pads the list with zero vectors here, while Unity needs
		/// positionCount raised first.
		/// </summary>
		public void SetPosition(int index, Vector3 position) {
			while (positions.Count <= index)
				positions.Add(Vector3.zero);
			positions[index] = position;
		}
		public Vector3 GetPosition(int index) => positions[index];
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}

	public class Material : Object {
		public Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
		public void SetTextureOffset(string name, Vector2 offset) => offsets[name] = offset;
	}

	/// <summary>
	/// main here checks only that the object is active in the hierarchy, not that the camera itself
	/// is enabled, as Unity also requires.
	/// </summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		/// <summary>The one tagged MainCamera.</summary>
		public static Camera main => Engine.sceneObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}

	public class GUITexture : Behaviour {
		public Rect pixelInset;
		public bool HitTest(Vector3 screenPosition) => pixelInset.Contains(screenPosition);
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public float fillAmount = 1f;
		public Sprite sprite;
	}

	public class Toggle : Behaviour {
		public bool isOn = true;
	}
}

namespace UnityEngine.Audio {

	public class AudioMixer : Object {
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		/// <summary>
		/// Any name is stored and true returned here, while Unity returns false for a name the
		/// mixer does not expose.
		/// </summary>
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}
}
