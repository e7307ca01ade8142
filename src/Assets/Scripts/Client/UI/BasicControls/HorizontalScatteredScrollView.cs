/*
 * Snaps a horizontal ScrollRect so that one child of ContentsParent at a time sits centred in the
 * viewport. Refresh measures every child and stores, for each one, the normalized scroll position
 * that centres it. A drag that ends faster than AutoMoveDragSpeedThreshold steps one item left or
 * right, and a slower drag snaps to the nearest item. Every move goes through MoveToItem, which
 * tweens horizontalNormalizedPosition and raises StartMovingToItem when the move begins and
 * FinishMovingToItem when it ends. Each frame, Update fades out children that lie outside the
 * viewport.
 */
using System;
using System.Collections;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.BasicControls
{
	public class HorizontalScatteredScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// StartMovingToItem receives (current index, target index) when a move begins.
		/// FinishMovingToItem receives (previous index, new index) when the tween completes.
		/// </summary>
		public event Action<int, int> StartMovingToItem;
		public event Action<int, int> FinishMovingToItem;

		public ScrollRect TheScrollRect;
		public RectTransform ContentsParent;
		public int StartUpIndex;
	    /// <summary>
	    /// Duration in seconds for moves started by MoveToItem(int) or by a drag; the snap at
	    /// startup uses 0 instead.
	    /// </summary>
	    public float MoveDuration = 0.3f;
	    /// <summary>
	    /// Measured in screen pixels per second, averaged over the whole drag from its start to its
	    /// release.
	    /// </summary>
	    public float AutoMoveDragSpeedThreshold = 300;
		
		private bool _allowDrag = true;
		public bool AllowDrag {
			get {
				return _allowDrag;
			}
			set {
				_allowDrag = value;
				// Turning off horizontal on the ScrollRect also stops the user from panning the
				// content by hand while dragging is disallowed.
				TheScrollRect.horizontal = value;
			}
		}

		private Vector2 _scrollRectSize;
		private Vector2 _itemsTotalSize;
		private int _itemsCount;
		private float _scrollableWidth;
		/// <summary>
		/// Per child, _itemPositions holds the content offset in pixels that centres that child,
		/// and _itemNormalizedPositions holds the same offset as a 0..1 fraction of
		/// _scrollableWidth, in the units of horizontalNormalizedPosition.
		/// </summary>
		private float[] _itemPositions;
		private float[] _itemNormalizedPositions;

		private Coroutine _autoMoving;
		private bool _isAutoMoving;

	    private int _currentItemIndex;
        public int CurrentItemIndex{get{return _currentItemIndex;}}
        private int _fromItemIndex;

		private bool _dragStarted;
		private Vector2 _dragStartPointerPosition;
		private float _dragStartTime;

	    private bool _ready;

	    private CanvasGroup _canvasGroup;
		void Awake()
		{
			// With inertia off, the content stops as soon as the drag is released, so only the
			// snap tween moves it afterwards.
			TheScrollRect.inertia = false;
			// An existing CanvasGroup is reused; otherwise one is added. It is only used to hide
			// the whole view while Initialize runs.
			if (gameObject.GetComponent<CanvasGroup>() == null)
			{
				_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
			else
			{
				_canvasGroup = gameObject.GetComponent<CanvasGroup>();
			}
		}

		// Use this for initialization
		void Start () {
		    StartCoroutine(Initialize());
		}

		private IEnumerator Initialize()
		{
            // The view stays invisible for one frame before Refresh reads the rect sizes, and for
            // one frame after the startup snap.
            _canvasGroup.alpha = 0;

            yield return null;

            Refresh();

            yield return null;

		    _canvasGroup.alpha = 1;
		}

		private void Refresh()
		{
		    _ready = false;
			_scrollRectSize = TheScrollRect.viewport.rect.size;
			_itemsTotalSize = ContentsParent.rect.size;
			_itemsCount = ContentsParent.childCount;
			// The distance the content can travel, never negative: for example, a 900 px content
			// in a 400 px viewport gives 500.
			_scrollableWidth = Mathf.Max(0, _itemsTotalSize.x - _scrollRectSize.x);
			_itemPositions = new float[_itemsCount];
			_itemNormalizedPositions = new float[_itemsCount];
			float currentPositionX = 0;
			for (int i = 0; i < _itemsCount; i++)
			{
				Transform child = ContentsParent.GetChild(i);
				RectTransform childRect = child.GetComponent<RectTransform>();
				float childWidth = childRect.rect.size.x;

				// Children whose centre lies left of the viewport centre get position 0. With a
				// 400 px viewport and three 300 px children: child 0 gives 150 < 200, so 0; child
				// 1 gives 450 - 200 = 250, so 0.5; child 2 gives 550 / 500 = 1.1, which is clamped
				// to 1.
				if (currentPositionX + childWidth / 2 < _scrollRectSize.x / 2)
				{
					_itemPositions[i] = 0;
					_itemNormalizedPositions[i] = 0;
				}
				else
				{
					_itemPositions[i] = currentPositionX + childWidth / 2 - _scrollRectSize.x / 2;
					// If _scrollableWidth is 0, the float division gives infinity and Min clamps
					// the result to 1.
					_itemNormalizedPositions[i] = Mathf.Min(1, _itemPositions[i] / _scrollableWidth);
				}

				currentPositionX += childWidth;
			}

			// The current index is set first, so the startup move reports (StartUpIndex,
			// StartUpIndex) and _fromItemIndex ends up equal to StartUpIndex.
			_currentItemIndex = StartUpIndex;
			MoveToItem(StartUpIndex, 0);
		    _ready = true;
		}

	    public void MoveToItem(int index)
	    {
	        MoveToItem(index, MoveDuration);
	    }

		private void MoveToItem(int index, float duration)
        {
			// Requests made while a tween is running are dropped, including a swipe that ends
			// mid-move, and no index changes.
			if (_isAutoMoving)
			{
				return;
			}

            if (StartMovingToItem != null)
            {
                StartMovingToItem(_currentItemIndex, index);
            }

			float from = TheScrollRect.horizontalNormalizedPosition;
			float to = _itemNormalizedPositions[index];

			_isAutoMoving = true;
			// The completion callback reads _fromItemIndex and _currentItemIndex at the moment it
			// runs.
			ITweenHelper.ValueTo(gameObject, from, to, duration, iTween.LoopType.none,
				iTween.EaseType.easeOutExpo,
				value =>
				{
					TheScrollRect.horizontalNormalizedPosition = value;
				}, 
				() =>
				{
					_isAutoMoving = false;

                    if (FinishMovingToItem != null)
                    {
                        FinishMovingToItem(_fromItemIndex, _currentItemIndex);
                    }
				});
            
            // The indices switch to the target as soon as the tween starts, so CurrentItemIndex
            // reports the destination while the content is still moving.
            _fromItemIndex = _currentItemIndex;
			_currentItemIndex = index;
        }

        /// <summary>
        /// Moves the position at a constant speed so that it covers the distance in duration
        /// seconds, for example 0 to 0.5 in 0.25 s at 2 units per second.
        /// </summary>
        private IEnumerator DoMoveTo(float fromPosition, float toPosition, float duration)
        {
			float velocity = (toPosition - fromPosition) / duration;

			while (true)
			{
				// Stops once the position has passed the target in the direction of travel or is
				// within 0.01 of it, then sets the target exactly.
				if (((fromPosition < toPosition && TheScrollRect.horizontalNormalizedPosition > toPosition) || (fromPosition > toPosition && TheScrollRect.horizontalNormalizedPosition < toPosition)) ||
					(Mathf.Abs(TheScrollRect.horizontalNormalizedPosition - toPosition) < 0.01f))
				{
					TheScrollRect.horizontalNormalizedPosition = toPosition;
					_autoMoving = null;
					yield break;
				}

				TheScrollRect.horizontalNormalizedPosition += velocity * Time.deltaTime;

				yield return null;
			}
        }

		#region IBeginDragHandler implementation
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!AllowDrag)
			{
				return;
			}
			
			if (!_ready)
			{
				return;
			}

			// The start point and start time are recorded only while _autoMoving is null.
			if (_autoMoving == null)
			{
				_dragStarted = true;
				_dragStartPointerPosition = eventData.position;
				_dragStartTime = Time.time;
			}
		}
		#endregion

		#region IDragHandler implementation
		public void OnDrag(PointerEventData eventData)
		{
			if (!AllowDrag)
			{
				return;
			}
		}
		#endregion

		#region IEndDragHandler implementation
		public void OnEndDrag(PointerEventData eventData)
		{
			if (!AllowDrag)
			{
				return;
			}

			if (_dragStarted)
			{
				float now = Time.time;
				// Average horizontal speed over the drag: for example, a 150 px move to the left
				// in 0.25 s gives -600, which exceeds the default threshold of 300.
				float speed = (eventData.position.x - _dragStartPointerPosition.x) / (now - _dragStartTime);

				if (Mathf.Abs(speed) > AutoMoveDragSpeedThreshold)
				{
					// A negative speed means the pointer moved left, which steps to the next item;
					// the index is clamped to the last item, or to the first when moving back.
					if (speed < 0)
					{
						MoveToItem(Mathf.Min(_itemsCount - 1, _currentItemIndex + 1), MoveDuration);
					}
					else
					{
						MoveToItem(Mathf.Max(0, _currentItemIndex - 1), MoveDuration);
					}
				}
				else
				{
					// A slow drag snaps to whichever item's stored position is closest to where
					// the content was released.
					int nearestIndex = FindTheNearestItemIndex(TheScrollRect.horizontalNormalizedPosition);
					MoveToItem(nearestIndex, MoveDuration);
				}
                
				// The flag is cleared so that an end-drag without a recorded begin-drag does
				// nothing.
				_dragStarted = false;
			}
		}
		#endregion

		/// <summary>
		/// The strict &lt; keeps the lower index on ties. Because the search starts from a delta of
		/// 1, index 0 is returned when every item is 1 or more away.
		/// </summary>
		private int FindTheNearestItemIndex(float currentNormalizedPosition)
		{
			int found = 0;
			float theNearestDelta = 1;

			for (int i = 0; i < _itemsCount; i++)
			{
				float delta = Mathf.Abs(currentNormalizedPosition - _itemNormalizedPositions[i]);
				if (delta < theNearestDelta)
				{
					theNearestDelta = delta;
					found = i;
				}
			}

			return found;
		}

		private void HideInvisbleItems()
		{
			// Only children that carry a CanvasGroup are affected: alpha is 0 when OutSideOfView
			// reports the child outside the viewport for the main camera of ScreenStack.Instance,
			// and 1 otherwise.
			for (int i = 0; i < _itemsCount; i++)
			{
				Transform child = ContentsParent.GetChild(i);
				CanvasGroup childCanvasGroup = child.GetComponent<CanvasGroup>();
				if (childCanvasGroup != null)
				{
					childCanvasGroup.alpha = child.GetComponent<RectTransform>().OutSideOfView(TheScrollRect.viewport, ScreenStack.Instance.MainCamera) ? 0 : 1;
				}
			}
		}

		void Update()
		{
		    // The counts and arrays are valid only after Refresh has run.
		    if (!_ready)
		    {
		        return;
		    }

			HideInvisbleItems();
		}
	}
}
