/*
 * A drop-down list built from Unity UI buttons. Start copies CurrentItem to the label, then
 * anchors the panel below or above the box and matches its width. ToggleDropDownList moves the
 * panel under the enclosing Screen while open and back under the box when closed. AddItem clones
 * the prefab into the panel. Clicking an item updates CurrentItem and CurrentIndex, raises
 * ItemSeleted, refreshes the label and closes the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Screen = Scripts.Client.UI.BasicControls.Screen;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
	public class ComboBox : MonoBehaviour
	{
		public RectTransform DropDownPanel;

		public bool PanelGoDown = true;

		[SerializeField]
		private Button ComboBoxItemPrefab;

		public List<Button> Items = new List<Button>();

		/// <summary>
		/// -1 means nothing is selected until AddItems or a click sets it.
		/// </summary>
		public int CurrentIndex = -1;

		public string CurrentItem = string.Empty;

		public event Action<string> ItemSeleted;

		void Start()
		{
			GetComponentInChildren<Text>().text = CurrentItem;

			// Opening downward anchors the panel to the box's bottom edge with a top-left pivot,
			// so it hangs below. Otherwise it anchors to the top edge with a bottom-left pivot and
			// grows upward.
			if (PanelGoDown)
			{
				DropDownPanel.anchorMin = new Vector2(0, 0);
				DropDownPanel.anchorMax = new Vector2(1, 0);
				DropDownPanel.pivot = new Vector2(0, 1);
			}
			else
			{
				DropDownPanel.anchorMin = new Vector2(0, 1);
				DropDownPanel.anchorMax = new Vector2(1, 1);
				DropDownPanel.pivot = new Vector2(0, 0);
			}
				
			// The panel width is set to the combo box's own width.
			float panelLength = GetComponent<RectTransform>().rect.width;
			DropDownPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, panelLength);
		}

		public void ToggleDropDownList()
		{
			// Before opening, the panel is reparented to the parent Screen. The box must sit under
			// a Screen, or this throws.
			if (!DropDownPanel.gameObject.activeSelf)
			{
				Screen parentScreen = Screen.GetParentScreen(gameObject);
				if (parentScreen == null)
					throw new UnityException("Combo box must be a child of the screen!");

				DropDownPanel.transform.SetParent(parentScreen.transform);
			}
			else
			{
				DropDownPanel.transform.SetParent(transform);
			}

			// activeSelf is read after reparenting, so this flip matches the branch chosen above.
			DropDownPanel.gameObject.SetActive(!DropDownPanel.gameObject.activeSelf);
		}

		public Button AddItem(string item)
		{
			Button newItem = Instantiate(ComboBoxItemPrefab.gameObject).GetComponent<Button>();
			newItem.GetComponentInChildren<Text>().text = item;
			newItem.onClick.AddListener(() => OnItemClicked(newItem));

			newItem.transform.SetParent(DropDownPanel.transform);
			// SetParent without a second argument keeps world scale, so local scale is reset to
			// one.
			newItem.transform.localScale = Vector3.one;
			Items.Add(newItem);

			return newItem;
		}

		public void AddItems(IEnumerable<string> items)
		{
			foreach (string item in items)
			{
				AddItem(item);
				// Only when this is the first item in Items does it become the current selection.
				// Adding to a non-empty box leaves the selection unchanged.
				if (Items.Count == 1)
				{
					CurrentItem = item;
					CurrentIndex = 0;
					GetComponentInChildren<Text>().text = item;
				}
			}
		}

		void OnItemClicked(Button item)
		{
			Button foundItem = Items.MyFirstOrDefault(i => i == item);
			
			// Throws if the clicked button is not in Items.
			if (foundItem == null)
				throw new UnityException("What? You just clicked an item which does not belong to the combo box?");

			CurrentItem = foundItem.GetComponentInChildren<Text>().text;
			CurrentIndex = Items.IndexOf(foundItem);
		
			if (ItemSeleted != null)
				ItemSeleted(item.GetComponentInChildren<Text>().text);
		
			GetComponentInChildren<Text>().text = CurrentItem;
			// Clicks only happen while the panel is open, so this toggle closes it and returns it
			// under the box.
			ToggleDropDownList();
		}
	}
}
