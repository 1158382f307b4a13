/*
 * Stand-in for the engine's renderer side (UnityEngine): renderers and materials with named
 * colours, floats, textures and offsets; textures that hold pixels and read and write PNG and JPG
 * (through StbImageSharp and StbImageWriteSharp); sprites; a perspective camera that turns screen
 * points into rays and back; particle systems; GUITexture; and the Animator, which plays the states
 * its controller names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Standin;

namespace UnityEngine
{
	/// <summary>
	/// isVisible here is true whenever the renderer is enabled and its object is active, while
	/// Unity's isVisible is true only when some camera actually sees the renderer.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = true;
			}
		}

		public Material[] materials
		{
			get { return material == null ? new Material[0] : new[] { material }; }
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		/// <summary>
		/// Find always returns a new shader with the given name, whereas Unity's Shader.Find
		/// returns null for a shader name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly HashSet<string> properties = new HashSet<string> { "_Color", "_MainTex" };
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Shader shader;

		/// <summary>A material whose shader offers the listed properties besides _Color and _MainTex.</summary>
		public Material(string shaderName, params string[] extraProperties)
		{
			shader = Shader.Find(shaderName);
			name = shaderName;
			foreach (string p in extraProperties) properties.Add(p);
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new HashSet<string>(source.properties);
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public bool HasProperty(string propertyName) { return properties.Contains(propertyName); }

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 value) { offsets[propertyName] = value; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36
	}

	public class Texture : Object
	{
		protected int w, h;

		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	/// <summary>Pixels are kept row by row from the bottom-left corner, as the engine orders them.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		TextureFormat textureFormat;
		int mips;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			Resize(width, height);
			textureFormat = format;
			mips = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
		}

		void Resize(int width, int height)
		{
			w = width;
			h = height;
			pixels = Enumerable.Repeat(Color.white, w * h).ToArray();
		}

		public TextureFormat format { get { return textureFormat; } }

		public int mipmapCount { get { return mips; } }

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, w - 1);
			y = Mathf.Clamp(y, 0, h - 1);
			return pixels[y * w + x];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && x < w && y >= 0 && y < h) pixels[y * w + x] = c;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		/// <summary>
		/// The mip level is ignored and the full-size pixels come back, unlike Unity, which returns
		/// the smaller pixel array of that mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return GetPixels(x, y, blockWidth, blockHeight, 0); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++) Array.Copy(pixels, (y + row) * w + x, block, row * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }

		public void SetPixels(Color[] colors, int miplevel)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { SetPixels(x, y, blockWidth, blockHeight, colors, 0); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
			for (int row = 0; row < blockHeight; row++) Array.Copy(colors, row * blockWidth, pixels, (y + row) * w + x, blockWidth);
		}

		/// <summary>The colour at a point given as fractions of the width and height, blended from the four nearest pixels.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * w - 0.5f, y = v * h - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		/// <summary>
		/// Every Apply overload does nothing, since pixels are read straight from the array. Unity
		/// uploads the pixels to the GPU here, and with makeNoLongerReadable set it makes them
		/// unreadable afterwards, which this stub never does.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>Reads a PNG or JPG image into this texture, which takes its size.</summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				Resize(image.Width, image.Height);
				for (int y = 0; y < h; y++)
				{
					for (int x = 0; x < w; x++)
					{
						int i = ((h - 1 - y) * w + x) * 4;
						byte[] d = image.Data;
						pixels[y * w + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
					}
				}
				return true;
			}
			catch (Exception)
			{
				// An image that cannot be read leaves the engine's 8x8 question-mark texture.
				Resize(8, 8);
				return false;
			}
		}

		byte[] Rgba()
		{
			byte[] data = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Color c = pixels[y * w + x];
					int i = ((h - 1 - y) * w + x) * 4;
					data[i] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255);
					data[i + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255);
					data[i + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255);
					data[i + 3] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255);
				}
			}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream s = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(Rgba(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
				return s.ToArray();
			}
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }

		public byte[] EncodeToJPG(int quality)
		{
			using (MemoryStream s = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(Rgba(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality);
				return s.ToArray();
			}
		}

		/// <summary>Copies pixels of the active render texture into this texture.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			// With no active render texture nothing is copied, while Unity then reads from the
			// screen instead.
			if (rt == null) return;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					SetPixel(destX + x, destY + y, rt.Pixels.GetPixel((int)source.x + x, (int)source.y + y));
				}
			}
		}

		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
	}

	public class RenderTexture : Texture
	{
		internal readonly Texture2D Pixels;

		public static RenderTexture active;

		/// <summary>
		/// The depth argument is ignored, while Unity uses it for the bits of the depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
			Pixels = new Texture2D(width, height, TextureFormat.ARGB32, false);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Player.SceneObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay(Vector3 screen)
		{
			float x = screen.x / Screen.width * 2 - 1, y = screen.y / Screen.height * 2 - 1;
			Vector3 local = new Vector3(x * TanHalf * Aspect, y * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		/// <summary>Pixels from the bottom-left corner, and the distance in front of the camera as z.</summary>
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			if (local.z <= 1e-5f) return new Vector3(-1, -1, local.z);
			float x = local.x / (local.z * TanHalf * Aspect), y = local.y / (local.z * TanHalf);
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, local.z);
		}
	}

	public class ParticleSystem : Component
	{
		public float startLifetime = 1f;
		bool playing;

		public void Play() { playing = true; }

		public void Stop() { playing = false; }

		/// <summary>
		/// Emit and Clear do nothing here, while in Unity they add particles and remove live ones.
		/// </summary>
		public void Emit(int count) { }

		public void Clear() { }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = Color.white;
		public Rect pixelInset = new Rect(-32, -32, 64, 64);

		/// <summary>The area on the screen: the position is a fraction of the screen, the inset is in pixels around it.</summary>
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position;
			float cx = p.x * Screen.width, cy = p.y * Screen.height;
			return new Rect(cx + pixelInset.x, cy + pixelInset.y, pixelInset.width, pixelInset.height).Contains(screenPosition);
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	/// <summary>
	/// The states an animator can play. A trigger, or a bool or integer parameter taking a value,
	/// leads to a state; a state with a length returns to the default state when it has played,
	/// and a state held by a parameter returns when the parameter changes.
	/// </summary>
	public class AnimatorController : RuntimeAnimatorController
	{
		public string defaultState = "idle";
		internal readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
		internal readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
		internal readonly List<KeyValuePair<KeyValuePair<string, int>, string>> holds = new List<KeyValuePair<KeyValuePair<string, int>, string>>();

		public AnimatorController OnTrigger(string trigger, string state, float length)
		{
			triggers[trigger] = state;
			lengths[state] = length;
			return this;
		}

		public AnimatorController WhileParameter(string parameter, int value, string state)
		{
			holds.Add(new KeyValuePair<KeyValuePair<string, int>, string>(new KeyValuePair<string, int>(parameter, value), state));
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float stateTime;
		internal float stateLength;

		public bool IsName(string name) { return stateName == name; }

		public float length { get { return stateLength; } }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<string, int> parameters = new Dictionary<string, int>();
		readonly HashSet<string> setTriggers = new HashSet<string>();
		string state;
		float stateTime;

		AnimatorController Controller { get { return runtimeAnimatorController as AnimatorController; } }

		string State
		{
			get { return state ?? (Controller == null ? "" : Controller.defaultState); }
		}

		public void SetTrigger(string name) { setTriggers.Add(name); }

		public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }

		public void SetInteger(string name, int value) { parameters[name] = value; }

		public int GetInteger(string name)
		{
			int v;
			return parameters.TryGetValue(name, out v) ? v : 0;
		}

		/// <summary>
		/// The value is truncated to an integer and shares the store of the int and bool
		/// parameters, unlike Unity, which keeps float parameters apart and unrounded.
		/// </summary>
		public void SetFloat(string name, float value) { parameters[name] = (int)value; }

		public void Play(string stateName) { Enter(stateName); }

		void Enter(string newState)
		{
			state = newState;
			stateTime = 0;
		}

		/// <summary>
		/// The layer index is ignored because one state is tracked for the whole animator, while
		/// Unity reports the state of the given layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorController c = Controller;
			float length = 0;
			if (c != null) c.lengths.TryGetValue(State, out length);
			return new AnimatorStateInfo { stateName = State, stateTime = stateTime, stateLength = length };
		}

		void Advance(float dt)
		{
			AnimatorController c = Controller;
			if (c == null) return;
			stateTime += dt;
			foreach (string trigger in setTriggers.ToList())
			{
				string target;
				if (c.triggers.TryGetValue(trigger, out target))
				{
					setTriggers.Remove(trigger);
					Enter(target);
					return;
				}
			}
			foreach (KeyValuePair<KeyValuePair<string, int>, string> hold in c.holds)
			{
				if (GetInteger(hold.Key.Key) == hold.Key.Value)
				{
					if (State != hold.Value) Enter(hold.Value);
					return;
				}
			}
			float length;
			bool held = c.holds.Any(h => h.Value == State);
			if (held || (c.lengths.TryGetValue(State, out length) && length > 0 && stateTime >= length)) Enter(c.defaultState);
		}

		internal static void UpdateAll(float dt)
		{
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
			{
				if (a.enabled) a.Advance(dt);
			}
		}
	}
}
