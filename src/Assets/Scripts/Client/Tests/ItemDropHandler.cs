/*
 * Reparents any dragged object dropped onto this one, keeping its local layout, which is what
 * stops the drag handler from snapping it back.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Client.Tests
{
	public class ItemDropHandler : MonoBehaviour, IDropHandler
	{
		public void OnDrop(PointerEventData eventData)
		{
			Debug.Log("On Drop");
			if (eventData.pointerDrag != null)
			{
				eventData.pointerDrag.transform.SetParent(transform, false);
			}
		}
	}
}
