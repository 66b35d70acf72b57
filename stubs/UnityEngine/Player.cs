// Stand-in for the Unity engine: the player loop, which the host drives (scene load, frames).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Load puts objects the host built in the scene and wakes them in the order their components
	/// were added; Frame runs one frame; RunUntilIdle runs frames until nothing waits.
	/// </summary>
	public static class Player
	{
		internal static int componentCount;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Component> scene = new List<Component>();
		private static readonly Dictionary<string, MethodInfo> callbacks = new Dictionary<string, MethodInfo>();

		public static void Load(params GameObject[] roots)
		{
			foreach (var root in roots)
			{
				MarkInScene(root);
			}
			Activate(roots.SelectMany(r => r.transform.Subtree(true)));
		}

		/// <summary>
		/// Empties the scene, for a host that loads another one in the same process.
		/// </summary>
		public static void Reset()
		{
			scene.Clear();
			coroutines.Clear();
		}

		public static void Frame()
		{
			scene.RemoveAll(c => c.destroyed);
			var running = coroutines.ToList();
			var behaviours = scene.OfType<Behaviour>().OrderBy(b => b.order).ToList();
			foreach (var behaviour in behaviours.Where(b => b.enabledCalled && !b.started))
			{
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (var behaviour in behaviours.Where(b => b.enabledCalled))
			{
				Call(behaviour, "Update");
			}
			foreach (var coroutine in running)
			{
				var operation = coroutine.current as AsyncOperation;
				if (!coroutines.Contains(coroutine) || (operation != null && !operation.isDone))
				{
					continue;
				}
				if (!Step(coroutine))
				{
					coroutines.Remove(coroutine);
				}
			}
			GUI.BeginFrame();
			foreach (var behaviour in behaviours.Where(b => b.enabledCalled))
			{
				Call(behaviour, "OnGUI");
			}
			Input.EndFrame();
			GUI.EndFrame();
		}

		/// <summary>
		/// True while a coroutine waits for a web request or the end of a frame.
		/// </summary>
		private static bool Waiting
		{
			get { return coroutines.Any(c => c.current is AsyncOperation || c.current is WaitForEndOfFrame); }
		}

		public static void RunUntilIdle()
		{
			var clock = Stopwatch.StartNew();
			do
			{
				Frame();
				if (Waiting)
				{
					Thread.Sleep(1);
				}
			}
			while (Waiting && clock.Elapsed.TotalSeconds < 30);
		}

		internal static T FindLive<T>() where T : Component
		{
			return scene.OfType<T>().Where(c => !c.destroyed && c.gameObject.IsLive).OrderBy(c => c.order).FirstOrDefault();
		}

		internal static void Register(Component component)
		{
			scene.Add(component);
		}

		internal static void Enter(GameObject root)
		{
			MarkInScene(root);
			Changed(root);
		}

		internal static void Changed(GameObject gameObject)
		{
			if (gameObject.inScene)
			{
				Activate(gameObject.transform.Subtree(true));
			}
		}

		private static void MarkInScene(GameObject root)
		{
			foreach (var t in root.transform.Subtree(true).Where(t => !t.gameObject.inScene))
			{
				t.gameObject.inScene = true;
				scene.AddRange(t.gameObject.components);
			}
		}

		/// <summary>
		/// Awake then OnEnable for each component whose object is now live, OnDisable for each that
		/// no longer is or was disabled; deactivation stops the coroutines.
		/// </summary>
		private static void Activate(IEnumerable<Transform> transforms)
		{
			foreach (var behaviour in transforms.SelectMany(t => t.gameObject.components).OfType<Behaviour>().OrderBy(b => b.order).ToList())
			{
				bool live = behaviour.gameObject.IsLive;
				if (live && !behaviour.awoken)
				{
					behaviour.awoken = true;
					Call(behaviour, "Awake");
				}
				live = behaviour.gameObject.IsLive;
				if (live && behaviour.enabled && !behaviour.enabledCalled)
				{
					behaviour.enabledCalled = true;
					Call(behaviour, "OnEnable");
				}
				else if (behaviour.enabledCalled && (!live || !behaviour.enabled))
				{
					behaviour.enabledCalled = false;
					if (!live)
					{
						coroutines.RemoveAll(c => c.owner == behaviour);
					}
					Call(behaviour, "OnDisable");
				}
			}
		}

		internal static bool Step(Coroutine coroutine)
		{
			try
			{
				if (!coroutine.routine.MoveNext())
				{
					return false;
				}
				coroutine.current = coroutine.routine.Current;
				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		/// <summary>
		/// An exception in a callback is logged, and the frame goes on.
		/// </summary>
		private static void Call(Behaviour behaviour, string name)
		{
			var type = behaviour.GetType();
			var key = type.FullName + "." + name;
			MethodInfo method;
			if (!callbacks.TryGetValue(key, out method))
			{
				for (var t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
				{
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				callbacks[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}
}
