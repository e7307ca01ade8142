/*
 * Wraps a ScrollRect whose direct child "Content" holds a HorizontalLayoutGroup. Value changes on
 * the ScrollRect are forwarded through OnValueChanged. Callers add, fetch and destroy Content's
 * children through indices or LayoutElement references, while the layout group arranges them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Client.UI.BasicControls
{
    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Mask))]
    public class HorizontalScrollView : MonoBehaviour
    {
        public event Action<Vector2> OnValueChanged;
        private ScrollRect _scrollRect;
        private Transform _content;

        void Start()
        {
        }

		void Awake()
		{
		    // Content must be a direct child named exactly "Content" and must carry a
		    // HorizontalLayoutGroup, or the ChildAlignment assignment below fails.
		    _scrollRect = GetComponent<ScrollRect>();
            _content = transform.Find("Content");
            _scrollRect.onValueChanged.AddListener(ValueChanged);
            ChildAlignment = TextAnchor.MiddleLeft;
		}

        /// <summary>
        /// the param(the vaue of new position) to be passed into the event we added
        /// </summary>
        /// <param name="newValue"></param>
        private void ValueChanged(Vector2 newValue)
        {
            if (OnValueChanged != null)
            {
                OnValueChanged(newValue);
            }
        }

        /// <summary>
        /// The alignment is read from and written to the layout group on every access and is not
        /// cached here.
        /// </summary>
        public TextAnchor ChildAlignment
        {
            set { _content.GetComponent<HorizontalLayoutGroup>().childAlignment = value; }
            get { return _content.GetComponent<HorizontalLayoutGroup>().childAlignment; }
        }

        public float NormalizedPosition
        {
            get
            {
                return _scrollRect.horizontalNormalizedPosition;
            }
            set
            {
                _scrollRect.horizontalNormalizedPosition = value;
            }
        }

        public void AddChildAsLast(LayoutElement child)
        {
            // Sibling order decides where the layout group places the child: last is rightmost
            // under the default left alignment.
            child.transform.SetParent(_content);
            child.transform.SetAsLastSibling();
        }

        public void AddChildAsFirst(LayoutElement child)
        {
            child.transform.SetParent(_content);
            child.transform.SetAsFirstSibling();
        }

        public void RemoveChild(LayoutElement child)
        {
            Debug.LogWarning("ScrollView.RemoveChild " + child.gameObject.name);
            // Only direct children of Content are accepted; any other element throws.
            if (child.transform.parent != _content)
            {
                throw new Exception("Remove child failed! The item you try to remove is not a child of the scroll view!");
            }
            else
            {
                // Unity's Destroy takes effect at the end of the frame, so childCount and GetChild
                // still include this child until then.
                Destroy(child.gameObject);
            }

        }

        public void RemoveAllChildren()
        {
            // Destroying while iterating works here because Destroy is deferred and the child list
            // does not change during the loop.
            foreach (Transform child in _content.transform)
            {
                Destroy(child.gameObject);
            }
        }

        public void RemoveChild(int index)
        {
            if (_content.childCount == 0)
            {
                throw new Exception("RemoveChild failed! There is no child in this scroll view!");
            }
            // -1 selects the last child, and anything below -1 or at or above childCount throws.
            // With 3 children, the valid values are -1, 0, 1 and 2, and -1 removes index 2.
            if (index < -1 || index >= _content.childCount)
            {
                throw new Exception("RemoveChild failed! Index out of range!");
            }
            else if (index == -1)
            {
                Transform child = _content.GetChild(_content.childCount - 1);
                Debug.LogWarning("Remove the " + index + " child " + child.gameObject.name);
                Destroy(child.gameObject);
            }
            else
            {
                Transform child = _content.GetChild(index);
                Debug.LogWarning("Remove the " + index + " child " + child.gameObject.name);
                Destroy(child.gameObject);
            }
        }

        public GameObject GetChild(int index)
        {
            if (_content.childCount == 0)
            {
                throw new Exception("GetChild failed! There is no child in this scroll view!");
            }
            // Same index convention as RemoveChild(int): -1 returns the last child.
            if (index < -1 || index >= _content.childCount)
            {
                throw new Exception("GetChild failed! Index out of range!");
            }
            else if (index == -1)
            {
                return _content.GetChild(_content.childCount - 1).gameObject;
            }
            else
            {
                return _content.GetChild(index).gameObject;

            }
        }
    }
}
