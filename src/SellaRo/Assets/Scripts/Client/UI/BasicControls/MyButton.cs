/*
 * Button with a "visually disabled" state that is separate from interactable, shown by an overlay
 * image and a text colour. Awake applies TheSprite and the initial state. LateUpdate re-applies
 * both every frame, so changes made directly to interactable or to the serialized field appear
 * within a frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    public class MyButton : Button
    {
        public Image DisabledImage;
        public Sprite TheSprite;
        public TMP_Text TextBox;
        public Color TextColor;
        public Color VisuallyDisabledTextColor;
        [SerializeField]
        private bool _visuallyDisabled;
        public bool VisuallyDisabled
        {
            get
            {
                return _visuallyDisabled;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The button's own Image and the overlay both use TheSprite.
            GetComponent<Image>().sprite = TheSprite;
            
            if (DisabledImage != null)
            {
                DisabledImage.gameObject.SetActive(_visuallyDisabled);
                DisabledImage.sprite = TheSprite;
            }

            if (TextBox != null)
            {
                // The colour set here ignores interactable; LateUpdate corrects it on the first
                // frame.
                TextBox.color = VisuallyDisabled ? VisuallyDisabledTextColor : TextColor;
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        void Update()
        {
            
        }

        void LateUpdate()
        {
            if (DisabledImage != null)
            {
                DisabledImage.gameObject.SetActive(_visuallyDisabled);
            }
            
            
            RefreshTextBoxColor();
        }

        public void VisuallyDisable(bool disable)
        {
            _visuallyDisabled = disable;

            if (DisabledImage != null)
            {
                DisabledImage.gameObject.SetActive(disable);
            }
            
            

            RefreshTextBoxColor();
        }

        public void RefreshTextBoxColor()
        {
            if (_visuallyDisabled)
            {
                if (TextBox != null)
                {
                    TextBox.color = VisuallyDisabledTextColor;
                }
            }
            else
            {
                if (TextBox != null)
                {
                    // A button that is not visually disabled but not interactable also gets the
                    // disabled colour.
                    TextBox.color = interactable ? TextColor : VisuallyDisabledTextColor;
                }
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }

        private void DisableAnimator()
        {
        }

		private void EnableAnimator()
		{
		}
    }
}
