// Plug-in stand-in (replaces Unity UI Extensions' ScrollRectEx): a ScrollRect for nested scroll views; a drag across its own scroll direction is handed to the nearest scroll view above it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Declared without a namespace: the scripts use it with only UnityEngine.UI imported.
public class ScrollRectEx : ScrollRect
{
	// The drag handlers of the nearest parent that has them, while the current drag goes there.
	private Component m_ParentHandler;

	public override void OnBeginDrag(PointerEventData eventData)
	{
		float dx = Mathf.Abs(eventData.delta.x);
		float dy = Mathf.Abs(eventData.delta.y);
		bool acrossOwnDirection = (!horizontal && dx > dy) || (!vertical && dy > dx);
		m_ParentHandler = acrossOwnDirection ? FindParentDragHandler() : null;
		if (m_ParentHandler != null)
		{
			((IBeginDragHandler)m_ParentHandler).OnBeginDrag(eventData);
		}
		else
		{
			base.OnBeginDrag(eventData);
		}
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (m_ParentHandler != null)
		{
			((IDragHandler)m_ParentHandler).OnDrag(eventData);
		}
		else
		{
			base.OnDrag(eventData);
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if (m_ParentHandler != null)
		{
			((IEndDragHandler)m_ParentHandler).OnEndDrag(eventData);
		}
		else
		{
			base.OnEndDrag(eventData);
		}
		m_ParentHandler = null;
	}

	private Component FindParentDragHandler()
	{
		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			foreach (Component component in parent.GetComponents<Component>())
			{
				if (component is IBeginDragHandler && component is IDragHandler && component is IEndDragHandler)
				{
					return component;
				}
			}
		}
		return null;
	}
}
