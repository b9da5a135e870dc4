// Stand-in for Unity's UnityEngine.UI components (not the real engine): state and events, no drawing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	// A click through ExecuteEvents.pointerClickHandler invokes onClick when active, enabled and interactable.
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		public bool isOn;
	}

	public class Slider : Selectable
	{
		[SerializeField] float m_MaxValue = 1f, m_Value;

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }

		// Clamped to [0, maxValue].
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, 0f, m_MaxValue); } }
	}
}
