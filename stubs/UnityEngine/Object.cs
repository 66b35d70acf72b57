// Stand-in for the Unity engine: objects, game objects, components and their hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// A clone of a GameObject is put in the scene with "(Clone)" after its name; any other
		/// object is copied.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			// A Component passed here is copied alone through Object.CloneObject and stays on the
			// same game object. Unity instead clones the component's whole game object and returns
			// the copy's component.
			return (T)original.CloneObject();
		}

		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				// Destruction takes effect at once here, while Unity waits until after the current
				// Update loop. No OnDestroy is ever called, and a component destroyed on its own
				// gets no OnDisable; Unity sends both.
				obj.DestroyObject();
			}
		}

		internal virtual Object CloneObject()
		{
			var clone = (Object)MemberwiseClone();
			clone.destroyed = false;
			return clone;
		}

		internal virtual void DestroyObject()
		{
			destroyed = true;
		}

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		private Transform transformComponent;
		private bool active = true;
		internal bool inScene;

		/// <summary>
		/// A new object is not in the scene until the host loads it or it is parented under one that is.
		/// With typeof(RectTransform) among the components it gets a RectTransform, as UI objects do.
		/// </summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transformComponent = Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			foreach (var type in components.Where(t => t != typeof(RectTransform)))
			{
				AddComponent(type);
			}
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal bool IsLive
		{
			get { return inScene && !destroyed && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			active = value;
			Player.Changed(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			var component = Attach((Component)Activator.CreateInstance(type));
			if (inScene)
			{
				Player.Register(component);
				Player.Changed(this);
			}
			return component;
		}

		private T Attach<T>(T component) where T : Component
		{
			component.gameObject = this;
			component.order = ++Player.componentCount;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		/// <summary>
		/// Depth first, this object first; inactive children are passed over.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			return transform.Subtree(false).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}

		internal override Object CloneObject()
		{
			var map = new Dictionary<Object, Object>();
			var clone = CloneHierarchy(map);
			foreach (var component in map.Values.OfType<Component>())
			{
				component.Remap(map);
			}
			clone.transform.parentTransform = null;
			clone.name = name + "(Clone)";
			Player.Enter(clone);
			return clone;
		}

		private GameObject CloneHierarchy(Dictionary<Object, Object> map)
		{
			var clone = (GameObject)MemberwiseClone();
			clone.components = new List<Component>();
			clone.inScene = false;
			map[this] = clone;
			foreach (var component in components)
			{
				var copy = clone.Attach(component.CloneComponent());
				map[component] = copy;
			}
			clone.transformComponent = (Transform)map[transform];
			clone.transformComponent.children = new List<Transform>();
			foreach (var child in transform.children)
			{
				var childClone = child.gameObject.CloneHierarchy(map);
				childClone.transform.parentTransform = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		internal override void DestroyObject()
		{
			if (destroyed)
			{
				return;
			}
			foreach (var t in transform.Subtree(true).Reverse().ToList())
			{
				t.gameObject.destroyed = true;
			}
			Player.Changed(this);
			if (transform.parent != null)
			{
				transform.parent.children.Remove(transform);
			}
			foreach (var t in transform.Subtree(true))
			{
				t.gameObject.components.ForEach(c => c.destroyed = true);
			}
		}
	}

	public class Component : Object
	{
		internal int order;

		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		internal virtual Component CloneComponent()
		{
			var clone = (Component)MemberwiseClone();
			clone.destroyed = false;
			return clone;
		}

		/// <summary>
		/// After a clone: references into the original hierarchy point into the clone, and events
		/// start without listeners.
		/// </summary>
		internal void Remap(Dictionary<Object, Object> map)
		{
			for (var type = GetType(); type != typeof(Object); type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var value = field.GetValue(this);
					Object target;
					if (value is Object && map.TryGetValue((Object)value, out target))
					{
						field.SetValue(this, target);
					}
					else if (value is UnityEventBase)
					{
						field.SetValue(this, Activator.CreateInstance(value.GetType()));
					}
				}
			}
		}
	}

	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		private Quaternion rotation = Quaternion.identity;

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation
		{
			get { return rotation; }
			set { rotation = value.Normalized(); }
		}

		public Transform parent
		{
			get { return parentTransform; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// A child by name, or by a path of names joined by '/'.
		/// </summary>
		public Transform Find(string path)
		{
			var found = this;
			foreach (var part in path.Split('/'))
			{
				found = found == null ? null : found.children.FirstOrDefault(c => c.name == part);
			}
			return found;
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		/// <summary>
		/// Local values are kept either way; the hosts' parents sit at the origin unrotated.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				if (newParent.gameObject.inScene && !gameObject.inScene)
				{
					Player.Enter(gameObject);
					return;
				}
			}
			Player.Changed(gameObject);
		}

		public void SetAsLastSibling()
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
				parentTransform.children.Add(this);
			}
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			var turn = Quaternion.AngleAxis(angle, axis);
			localRotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}

		internal IEnumerable<Transform> Subtree(bool includeInactive)
		{
			yield return this;
			foreach (var child in children.ToList())
			{
				if (includeInactive || child.gameObject.activeSelf)
				{
					foreach (var t in child.Subtree(includeInactive))
					{
						yield return t;
					}
				}
			}
		}

		public override string ToString()
		{
			return "position " + localPosition + " rotation " + rotation;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }

		public Rect rect
		{
			// The rect is centred on the pivot and sized by sizeDelta alone. In Unity that holds
			// only when the anchors meet and the pivot is at the centre.
			get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;
		internal bool awoken;
		internal bool enabledCalled;
		internal bool started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				Player.Changed(gameObject);
			}
		}

		internal override Component CloneComponent()
		{
			var clone = (Behaviour)base.CloneComponent();
			clone.awoken = clone.enabledCalled = clone.started = false;
			return clone;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object current;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs to the first yield at once, then a step a frame; an AsyncOperation is waited for.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.IsLive)
			{
				Debug.Write(LogType.Error, "Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine { owner = this, routine = routine };
			if (Player.Step(coroutine))
			{
				Player.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			Player.coroutines.RemoveAll(c => c.owner == this);
		}
	}
}
