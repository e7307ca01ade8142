using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.BasicControls
{
	/// <summary>
	/// The vertical twin of HorizontalScrollView: expects a direct child named "Content" with a
	/// VerticalLayoutGroup, which holds the items.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	[RequireComponent(typeof(Image))]
	[RequireComponent(typeof(Mask))]
	public class VerticalScrollView : MonoBehaviour
	{
		private ScrollRect _scrollRect;
		private Transform _content;

		void Awake()
		{
			_scrollRect = GetComponent<ScrollRect>();
			_content = transform.Find("Content");
		}

		/// <summary>
		/// The scroll rect's vertical position: 0 is the bottom of the content, 1 its top.
		/// </summary>
		public float NormalizedPosition
		{
			get { return _scrollRect.verticalNormalizedPosition; }
			set { _scrollRect.verticalNormalizedPosition = value; }
		}

		public void AddChildAsLast(LayoutElement child)
		{
			child.transform.SetParent(_content);
			child.transform.SetAsLastSibling();
		}

		public void RemoveAllChildren()
		{
			// Destroy is deferred to the end of the frame, so the child list stays whole while it
			// is walked.
			foreach (Transform child in _content)
			{
				Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// An index outside the children throws.
		/// </summary>
		public void RemoveChild(int index)
		{
			Destroy(GetChild(index));
		}

		/// <summary>
		/// An index outside the children throws.
		/// </summary>
		public GameObject GetChild(int index)
		{
			if (index < 0 || index >= _content.childCount)
			{
				throw new Exception("GetChild failed! Index out of range!");
			}
			return _content.GetChild(index).gameObject;
		}
	}
}
