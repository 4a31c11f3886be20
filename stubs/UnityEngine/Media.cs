// Plain stand-in for the Unity engine: resources, sound, textures, materials, renderers, cameras, particles and meshes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	// Reads the game's Resources folder: a .wav becomes an AudioClip of the file's length, a .png a Texture2D.
	public static class Resources {
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) {
			Object o;
			if (cache.TryGetValue(path, out o)) return o;
			string file = Path.Combine(Host.ResourcesFolder, path), name = Path.GetFileName(path);
			if (File.Exists(file + ".wav")) o = new AudioClip { name = name, length = WavLength(file + ".wav") };
			else if (File.Exists(file + ".png")) o = new Texture2D { name = name };
			cache[path] = o;
			return o;
		}

		// Seconds: the data chunk's size over the format's bytes per second.
		static float WavLength(string file) {
			byte[] b = File.ReadAllBytes(file);
			int byteRate = 0;
			for (int p = 12; p + 8 <= b.Length;) {
				string id = Encoding.ASCII.GetString(b, p, 4);
				uint size = BitConverter.ToUInt32(b, p + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(b, p + 16);
				else if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0;
				p += 8 + (int)size + (int)(size & 1);
			}
			return 0;
		}
	}

	public class AudioClip : Object {
		public float length { get; internal set; }
	}

	// Playing from Play until the clip's length has passed (always while looping); no clip, no sound.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		bool playing, paused;
		float startedAt, playedBefore;

		public bool isPlaying {
			get { return playing && clip != null && (loop || playedBefore + Time.time - startedAt < clip.length); }
		}
		public void Play() {
			if (!paused) playedBefore = 0;
			paused = false;
			playing = true;
			startedAt = Time.time;
		}
		public void Stop() { playing = paused = false; }
		public void Pause() {
			if (!playing) return;
			playedBefore += Time.time - startedAt;
			playing = false;
			paused = true;
		}
	}

	public class AudioListener : Behaviour {
		public static float volume = 1;
	}

	public class Texture : Object { }

	public class Texture2D : Texture {
		internal Texture2D() { }
	}

	public class Shader : Object {
		Shader() { }
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; name = string.Empty; }
		public Material(Material source) { name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
	}

	// Each renderer has its own materials; a copied renderer gets copies of them.
	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats = new Material[0];
		public Material material {
			get { return mats.Length > 0 ? mats[0] : null; }
			set { mats = new Material[] { value }; }
		}
		public Material[] materials { get { return mats; } set { mats = value; } }

		internal override Component CloneFor(GameObject g) {
			Renderer r = (Renderer)base.CloneFor(g);
			r.mats = Array.ConvertAll(mats, m => new Material(m));
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour { }

	public class ParticleEmitter : Behaviour { }

	public class Mesh : Object {
		internal CombineInstance[] parts;
		public void CombineMeshes(CombineInstance[] combine) { parts = combine; }
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}
}
