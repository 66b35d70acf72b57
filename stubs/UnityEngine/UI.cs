// Stand-in for the Unity engine: UnityEngine.Events, .EventSystems, .SceneManagement and .UI.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			listeners.ToList().ForEach(l => l());
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			listeners.ToList().ForEach(l => l(arg0));
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		/// <summary>
		/// Always "Main" in this stub, whereas Unity gives the name of the loaded scene.
		/// </summary>
		public string name { get { return "Main"; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// Only the field changes here. Unity also sends deselect and select events to the old
			// and the new object.
			currentSelectedGameObject = selected;
		}

		private void OnEnable()
		{
			current = this;
		}
	}

	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		Move = 11
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();

		internal override Component CloneComponent()
		{
			var clone = (EventTrigger)base.CloneComponent();
			clone.triggers = new List<Entry>(triggers);
			return clone;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;

		public override string ToString()
		{
			return "Text «" + text + "»";
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public Image image
		{
			get { return GetComponent<Image>(); }
		}

		public override string ToString()
		{
			return GetType().Name + (interactable ? string.Empty : " (not interactable)");
		}
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; private set; } = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		/// <summary>
		/// Setting isOn raises no event in this stub, unlike Unity's Toggle, whose onValueChanged
		/// fires when the value changes.
		/// </summary>
		public bool isOn { get; set; }

		public override string ToString()
		{
			return base.ToString() + (isOn ? " on" : " off");
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = string.Empty;

		public UnityEvent<string> onEndEdit { get; private set; } = new UnityEvent<string>();

		public bool isFocused
		{
			get { return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject; }
		}

		public override string ToString()
		{
			return base.ToString() + " «" + text + "»" + (isFocused ? " focused" : string.Empty);
		}
	}

	/// <summary>
	/// The value stays within 0..1; setting a new value raises onValueChanged.
	/// </summary>
	public class Slider : Selectable
	{
		private float sliderValue;

		public UnityEvent<float> onValueChanged { get; private set; } = new UnityEvent<float>();

		public float value
		{
			get { return sliderValue; }
			set
			{
				var clamped = Mathf.Clamp(value, 0f, 1f);
				if (clamped != sliderValue)
				{
					sliderValue = clamped;
					onValueChanged.Invoke(clamped);
				}
			}
		}

		public override string ToString()
		{
			return base.ToString() + " " + sliderValue.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
	}
}
