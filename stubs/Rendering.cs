// Stand-in for the Unity engine's rendering, animation and audio, and the UI and image effects
// the game uses. Nothing is drawn or heard: each keeps only its state, so a test can read what the game did.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		/// <summary>
		/// Unity's mesh getter gives a copy of the shared mesh on first use, but here both
		/// properties name the same mesh.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public void CombineMeshes(CombineInstance[] combine)
		{
			vertices = combine.SelectMany(c => c.mesh.vertices.Select(c.transform.MultiplyPoint3x4)).ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class Material : Object
	{
		public readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
		public void SetTextureOffset(string propertyName, Vector2 offset) { textureOffsets[propertyName] = offset; }
	}

	public class Sprite : Object { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Empty in this stub, while Unity removes the live particles.
		/// </summary>
		public void Clear() { }
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Linear between its keys and clamped at both ends.
	public class AnimationCurve
	{
		public Keyframe[] keys { get; set; }
		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length { get { return keys.Length; } }
		/// <summary>
		/// Unity instead bends between keys along their tangents.
		/// </summary>
		public float Evaluate(float time)
		{
			if(keys.Length == 0) return 0f;
			if(time <= keys[0].time) return keys[0].value;
			for(int i = 1; i < keys.Length; i++)
				if(time < keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public readonly List<string> triggers = new List<string>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		// Every clip that PlayOneShot played, in order.
		public readonly List<AudioClip> oneShots = new List<AudioClip>();
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// The volumeScale argument is ignored, unlike Unity, which scales the clip's loudness by
		/// it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { oneShots.Add(clip); }
	}

	public static class AudioListener
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object { }

	public class AudioMixer : Object
	{
		readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
		// The weight of each snapshot by name, as the last transition left it.
		public readonly Dictionary<string, float> weights = new Dictionary<string, float>();

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			if(!snapshots.ContainsKey(name)) snapshots[name] = new AudioMixerSnapshot { name = name };
			return snapshots[name];
		}

		/// <summary>
		/// The weights are set at once and timeToReach is ignored, whereas Unity blends toward them
		/// over that time.
		/// </summary>
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			for(int i = 0; i < snapshots.Length; i++) this.weights[snapshots[i].name] = weights[i];
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public class Image : Graphic
	{
		public float fillAmount { get; set; } = 1f;
		public Sprite sprite { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : UnityEngine.Behaviour
	{
		public float intensity = 1f;
	}
}
