// Stand-in for the Unity engine's value types, statics and built-in components (UnityEngine,
// UnityEngine.UI), only as far as the game's scripts call them. Nothing is drawn or heard.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)System.Math.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
		public void Normalize() => this = normalized;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	}

	/// <summary>
	/// Has no fields in this stub, unlike Unity's x, y, z and w, so a copied rotation carries
	/// nothing.
	/// </summary>
	public struct Quaternion
	{
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color red => new Color(1, 0, 0);
		public static Color Lerp(Color c, Color d, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
		}
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => Clamp(value, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		/// <summary>
		/// Never returns max here, since NextDouble stays below 1, while Unity's float Range
		/// includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
	}

	public static class QualitySettings
	{
		public static int antiAliasing;
	}

	public static class AudioListener
	{
		public static float volume = 1;
		public static bool pause;
	}

	public enum LightShadows { None, Hard }

	/// <summary>
	/// The device's tilt and axes: set by whoever plays the device, the example or a test.
	/// </summary>
	public static class Input
	{
		public static Vector3 acceleration;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>
		/// An axis missing from axes gives 0 in this stub, unlike Unity, which throws for an axis
		/// not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
	}

	/// <summary>
	/// In memory. Each value is kept as text and parsed on Get, so any key can be set from text.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetFloat(string key, float value) => values[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => values[key] = value;
		public static void DeleteKey(string key) => values.Remove(key);
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = Vector3.one;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Light : Component
	{
		public LightShadows shadows;
	}

	public class Terrain : Component
	{
		public bool drawTreesAndFoliage = true;
		public float detailObjectDensity = 1;
		public float detailObjectDistance = 80;
		public float treeDistance = 5000;
	}

	/// <summary>
	/// A value type here, while Unity's Material is a class, so each Renderer and each clone holds
	/// its own copy.
	/// </summary>
	public struct Material
	{
		public Color color;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class LineRenderer : Component
	{
		public int positionCount;
		internal Vector3[] positions = new Vector3[0];
		public void SetPositions(Vector3[] positions) => this.positions = (Vector3[])positions.Clone();
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color;
	}
}
