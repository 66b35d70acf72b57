// Stand-in for the Unity engine: application, logging, input, time, screen, GUI and math types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum LogType
	{
		Error = 0,
		Log = 3,
		Exception = 4
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Application
	{
		public static event LogCallback logMessageReceived;

		/// <summary>
		/// A folder the host may set; by default one under the user's local application data.
		/// </summary>
		public static string persistentDataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly()?.GetName().Name ?? "Player");

		public static RuntimePlatform platform
		{
			// Always the Windows player in this stub; Unity reports the platform actually running.
			get { return RuntimePlatform.WindowsPlayer; }
		}

		public static void OpenURL(string url)
		{
			// Only prints the address in this stub, where Unity opens it.
			Console.WriteLine("OpenURL " + url);
		}

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
			{
				logMessageReceived(condition, stackTrace, type);
			}
		}
	}

	public static class Debug
	{
		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		internal static void Write(LogType type, string message, string stackTrace = "")
		{
			Console.Error.WriteLine(type + ": " + message);
			Application.Log(message, stackTrace, type);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			// The machine name in this stub; Unity gives a device identifier of its own, not the
			// machine name.
			get { return Environment.MachineName; }
		}
	}

	public static class Time
	{
		public static float deltaTime
		{
			// A fixed 1/60 of a second in this stub, whatever the frame took; Unity gives the
			// measured time of the last frame.
			get { return 1f / 60f; }
		}
	}

	public static class Screen
	{
		public static int width
		{
			// Fixed at 1280 by 720 in this stub; Unity gives the real size of the window or
			// screen.
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}

	public enum KeyCode
	{
		Tab = 9,
		Return = 13,
		KeypadEnter = 271
	}

	/// <summary>
	/// What the host set for the current frame; it is cleared after the frame, but for held mouse
	/// buttons.
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key)
		{
			return pressed.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			// Same as GetKey in this stub: both are true only in the frame the host pressed the
			// key, while Unity's GetKey stays true as long as the key is held.
			return pressed.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return down[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return up[button];
		}

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis the host did not set gives 0 in this stub; Unity throws for an axis that is
			// not set up in its input settings.
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static void PressKey(KeyCode key)
		{
			pressed.Add(key);
		}

		public static void SetMouseButton(int button, bool isHeld)
		{
			down[button] |= isHeld && !held[button];
			up[button] |= !isHeld && held[button];
			held[button] = isHeld;
		}

		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		internal static void EndFrame()
		{
			pressed.Clear();
			axes.Clear();
			Array.Clear(down);
			Array.Clear(up);
		}
	}

	/// <summary>
	/// Immediate mode GUI: text areas drawn in the last frame are kept for the host; a button is
	/// clicked when the host's click point of the frame falls in it.
	/// </summary>
	public static class GUI
	{
		private static Vector2? click;
		private static readonly List<string> textAreas = new List<string>();

		public static IReadOnlyList<string> TextAreas
		{
			get { return textAreas; }
		}

		public static void Click(float x, float y)
		{
			click = new Vector2(x, y);
		}

		public static string TextArea(Rect position, string text)
		{
			textAreas.Add(text);
			return text;
		}

		public static bool Button(Rect position, string text)
		{
			return click.HasValue && position.Contains(click.Value);
		}

		internal static void BeginFrame()
		{
			textAreas.Clear();
		}

		internal static void EndFrame()
		{
			click = null;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public class AsyncOperation
	{
		private readonly Task task;

		internal AsyncOperation(Task task)
		{
			this.task = task;
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		public static int Range(int minInclusive, int maxExclusive)
		{
			return random.Next(minInclusive, maxExclusive);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp(t, 0f, 1f);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }

		public override string ToString()
		{
			return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			var length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			var half = angle * Mathf.PI / 360f;
			var s = (float)Math.Sin(half) / length;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		/// <summary>
		/// z degrees around the z axis, then x around the x axis, then y around the y axis.
		/// </summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal Quaternion Normalized()
		{
			var length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
			return length == 0 ? identity : new Quaternion(x / length, y / length, z / length, w / length);
		}

		public override string ToString()
		{
			return FormattableString.Invariant($"({x:F3}, {y:F3}, {z:F3}, {w:F3})");
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }
		public float xMax { get { return x + width; } }

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}
}
