// Engine stand-in (replaces TextMesh Pro): TMP_Text, TMP_InputField and TMP_Dropdown; they hold their text, options and selection and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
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

	public class TMP_Dropdown : Selectable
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
}
