// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system (UnityEngine.EventSystems):
// components hold their values; a Button's onClick and an EventTrigger's entries run their listeners when invoked.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction a) { listeners.Add(a); }
		public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public enum Type { Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>What a tap on the button does: its listeners run if it can be used.</summary>
		public void Press() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Slider : Selectable
	{
		float v;
		public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		/// <summary>Raised when the text changes (a player's typing or a set).</summary>
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string t = string.Empty;
		public string text
		{
			get { return t; }
			set { value = value ?? string.Empty; if (t == value) return; t = value; onValueChanged.Invoke(t); }
		}
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public void StopMovement() { }
	}

	public class LayoutElement : Behaviour { public float preferredHeight = -1, preferredWidth = -1; }
	public class Outline : Behaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); }
	public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 delta;
		public bool IsScrolling() { return false; }
		public PointerEventData(EventSystem system = null) { }
	}

	public enum EventTriggerType { PointerDown, PointerUp, PointerClick }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		/// <summary>What the event system does for that pointer event on this object: runs the matching entries.</summary>
		public void Fire(EventTriggerType type, BaseEventData data = null)
		{
			if (!isActiveAndEnabled) return;
			foreach (Entry e in triggers.ToList()) if (e.eventID == type) e.callback.Invoke(data ?? new PointerEventData());
		}
	}

	public class EventSystem : Behaviour
	{
		static EventSystem cur;
		public static EventSystem current
		{
			get
			{
				if (cur == null) cur = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
				return cur;
			}
		}
		/// <summary>Set by the host when a touch lands on a UI element rather than the stage.</summary>
		public static bool pointerOverUI;
		public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }
	}
}
