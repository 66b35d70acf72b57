// Stand-in for the Unity engine: camera, animator, assets, Resources and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>
		/// The first camera in the scene.
		/// </summary>
		public static Camera main
		{
			get { return Player.FindLive<Camera>(); }
		}
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}

	public class AnimationClip : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip clip;
				return clips.TryGetValue(name, out clip) ? clip : null;
			}
			set { clips[name] = value; }
		}

		internal override Object CloneObject()
		{
			var clone = (AnimatorOverrideController)base.CloneObject();
			clone.clips = new Dictionary<string, AnimationClip>(clips);
			return clone;
		}

		public override string ToString()
		{
			return string.Join(",", clips.Select(c => c.Key + "=" + (c.Value == null ? "none" : c.Value.name)));
		}
	}

	/// <summary>
	/// Records what was played: the last state and the last trigger set.
	/// </summary>
	public class Animator : Behaviour
	{
		private string state = string.Empty;
		private string trigger = string.Empty;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void SetTrigger(string name)
		{
			trigger = name;
		}

		public void PlayInFixedTime(string stateName, int layer, float fixedTime)
		{
			state = stateName;
			trigger = string.Empty;
		}

		public override string ToString()
		{
			return "Animator state=" + state + " trigger=" + trigger + " controller=" + runtimeAnimatorController;
		}
	}

	/// <summary>
	/// Loads from the Resources folder beside the program: a file whose path, without its
	/// extension, is the one asked for becomes an asset of that name.
	/// </summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			var file = Path.GetFileName(path);
			if (!Directory.Exists(folder) || Directory.GetFiles(folder, file + ".*").Length == 0)
			{
				return null;
			}
			var asset = Activator.CreateInstance<T>();
			asset.name = file;
			return asset;
		}
	}

	/// <summary>
	/// A bundle is a zip: "bundle.name" holds its name; X.png is the Sprite X, X.xml the TextAsset X,
	/// X.prefab the GameObject X (out of the scene) with the components its lines name.
	/// </summary>
	public class AssetBundle : Object
	{
		private readonly List<Object> assets = new List<Object>();

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle();
			using (var zip = new ZipArchive(new MemoryStream(binary)))
			{
				foreach (var entry in zip.Entries)
				{
					string text;
					using (var reader = new StreamReader(entry.Open()))
					{
						text = reader.ReadToEnd();
					}
					var assetName = Path.GetFileNameWithoutExtension(entry.Name);
					switch (Path.GetExtension(entry.Name))
					{
						case ".name":
							bundle.name = text.Trim();
							break;
						case ".png":
							bundle.assets.Add(new Sprite { name = assetName });
							break;
						case ".xml":
							bundle.assets.Add(new TextAsset { name = assetName, text = text });
							break;
						case ".prefab":
							var components = text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
								.Select(typeName => typeof(Object).Assembly.GetType("UnityEngine." + typeName, true)).ToArray();
							bundle.assets.Add(new GameObject(assetName, components));
							break;
					}
				}
			}
			return bundle;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return assets.OfType<T>().ToArray();
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return assets.OfType<T>().FirstOrDefault(a => a.name == name);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				assets.ForEach(Destroy);
			}
			assets.Clear();
			Destroy(this);
		}
	}
}
