/*
 * Makes a UI item follow the mouse while dragged, then returns it to its start position unless a
 * drop target gave it a new parent during the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Client.Tests
{
	public class ItemDragHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		private Vector2 _startPosition;
		private Transform _startParent;
		public void OnDrag(PointerEventData eventData)
		{
			transform.position = Input.mousePosition;
		}


		public void OnBeginDrag(PointerEventData eventData)
		{
			Debug.Log("On Begin Drag");
			_startPosition = transform.position;
			_startParent = transform.parent;
			// A CanvasGroup must be on this object; turning off raycast blocking lets the pointer
			// reach drop targets beneath the dragged item.
			GetComponent<CanvasGroup>().blocksRaycasts = false;
		}
		public void OnEndDrag(PointerEventData eventData)
		{
			Debug.Log("On End Drag");
			if (_startParent == transform.parent)
			{
				transform.position = _startPosition;
			}

			GetComponent<CanvasGroup>().blocksRaycasts = true;
		}
	}
}
