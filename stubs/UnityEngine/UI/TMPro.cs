// Engine stand-in (replaces TextMesh Pro): TMP_Text, TMP_InputField and TMP_Dropdown; they hold their text, options and selection and raise their events; a tap opens a dropdown's list of options, and a tap on one picks it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	// Not abstract here (it is in TextMesh Pro), so a blank placeholder of this declared type can be made.
	public class TMP_Text : MaskableGraphic, IHostText
	{
		[SerializeField] private string m_text = "";
		[SerializeField] private Color32 m_faceColor = new Color32(255, 255, 255, 255);

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

		// The face colour of the text's material, apart from the vertex colour (color).
		public Color32 faceColor { get { return m_faceColor; } set { m_faceColor = value; } }

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		string IHostText.HostText { get { return m_text; } }
	}

	// Shares InputField's text, content type and onValueChanged.
	public class TMP_InputField : InputFieldBase { }

	public class TMP_Dropdown : Selectable, IPointerClickHandler, IHostText
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] private string m_Text;

			public OptionData() { }
			public OptionData(string text) { m_Text = text; }

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// The index of the chosen option, kept within the options; onValueChanged is raised when
		// it changes.
		public int value
		{
			get { return m_Value; }
			set
			{
				int newValue = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
				if (newValue == m_Value)
				{
					return;
				}
				m_Value = newValue;
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		private readonly List<GameObject> m_Items = new List<GameObject>();

		// A tap opens the list: an object for each option, named by its text, under the dropdown; a tap while it
		// is open closes it.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
			{
				return;
			}
			if (m_Items.Count > 0)
			{
				Hide();
				return;
			}
			for (int i = 0; i < m_Options.Count; i++)
			{
				GameObject item = new GameObject(m_Options[i].text, typeof(RectTransform));
				item.transform.SetParent(transform, false);
				TMP_DropdownItem pick = item.AddComponent<TMP_DropdownItem>();
				pick.m_Dropdown = this;
				pick.m_Index = i;
				m_Items.Add(item);
			}
		}

		// The option picked: the value is set (raising onValueChanged when it changes) and the list closes.
		internal void Pick(int index)
		{
			value = index;
			Hide();
		}

		private void Hide()
		{
			m_Items.ForEach(item => Destroy(item));
			m_Items.Clear();
		}

		// The dump shows the chosen option's text.
		string IHostText.HostText { get { return m_Value < m_Options.Count ? m_Options[m_Value].text : null; } }

		public void AddOptions(List<OptionData> options)
		{
			m_Options.AddRange(options);
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options)
			{
				m_Options.Add(new OptionData(option));
			}
		}
	}

	// An option in an open dropdown's list: a tap picks it.
	internal sealed class TMP_DropdownItem : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
	{
		internal TMP_Dropdown m_Dropdown;
		internal int m_Index;

		public void OnPointerDown(PointerEventData eventData) { }

		public void OnPointerClick(PointerEventData eventData)
		{
			m_Dropdown.Pick(m_Index);
		}
	}
}
