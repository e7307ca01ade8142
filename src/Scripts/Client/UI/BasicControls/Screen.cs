/*
 * Runs a UI screen's fade-in and fade-out through its Animator. Start queues the fade-in as a
 * PendingAction. Both fades set a trigger and an int type parameter, then wait each frame until
 * AfterFadein or AfterFadeout sets the matching Finished flag. Those two methods also broadcast
 * OnAfterFadein or OnAfterFadeout by SendMessage, which ScreenLogic overrides. When a fade-out
 * completes, the screen is deactivated and, unless asked otherwise, destroyed.
 */
using System;
using UnityEngine;
using System.Collections;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;

namespace Scripts.Client.UI.BasicControls
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(CanvasGroup))]
	public class Screen : MonoBehaviour
	{
		[HideInInspector]
		public BlackOverlay BlackOverlay;
		private bool _dontDestroyAfterFadeout;

	    public ScreenFade.FadeinTypes FadeinType;
	    public ScreenFade.FadeoutTypes FadeoutType;

        public Action<PendingAction> OnAfterFadein;

        public Animator Animator{ get; private set; }

		public bool FadeinFinished{ get; private set; }
		public bool FadeoutFinished{ get; private set; }
		
	    public string SortingLayerName { get{ return GetComponent<Canvas>().sortingLayerName; } }
		
		void Awake()
		{
			Animator = GetComponent<Animator>();
		}

		// Use this for initialization
		void Start()
		{
            // The fade-in receives FadeinType as its argument, and OnAfterFadein is passed as the
            // callback, so OnAfterFadein must be assigned before Start runs.
            PendingAction.CreateNewWithGenericArg("screen is fading in", DoFadein, OnAfterFadein, FadeinType);
		}

	    public void SetAnimationSpeed(float speed)
	    {
	        Animator.speed = speed;
	    }

        public void ResetAnimationSpeed()
        {
            SetAnimationSpeed(1);
        }

	    public void Hide(bool hide)
	    {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
	        canvasGroup.alpha = hide ? 0 : 1;
	        // Hiding also stops raycasts, so a hidden screen does not catch clicks.
	        canvasGroup.blocksRaycasts = !hide;
	    }

        private IEnumerator DoFadein(ScreenFade.FadeinTypes fadeinType)
		{
			// The animated fade-in is skipped when there is no usable Animator, or when the type
			// is None and layer 0 has no "NoFadein" state.
			if (Animator == null || !Animator.enabled || (FadeinType == ScreenFade.FadeinTypes.None && !Animator.HasState(0, Animator.StringToHash("NoFadein"))))
			{
				// there is no action config for fade in, we just do fade in and finish
				AfterFadein();
				yield break;
			}

			Animator.enabled = true;

			FadeinFinished = false;

            // Playing "Start" restarts that state before the trigger and the FadeinType parameter
            // are set.
            Animator.Play("Start");
			Animator.SetTrigger("StartFadein");

		    Animator.SetInteger("FadeinType", (int)fadeinType);

			// If AfterFadein is never called, this loop keeps waiting and the Animator stays
			// enabled.
			while (FadeinFinished == false)
			{
				yield return null;
			}

			Animator.enabled = false;
		}

		public Coroutine Fadeout(ScreenFade.FadeoutTypes fadeoutType, bool DontDestroyAfterFadeout = false, Action afterFadeoutHandler = null)
		{
			// The overlay is destroyed before the fade-out begins.
			if (BlackOverlay != null)
			{
				Destroy(BlackOverlay.gameObject);
				BlackOverlay = null;
			}
			_dontDestroyAfterFadeout = DontDestroyAfterFadeout;
			return StartCoroutine(DoFadeout(fadeoutType, afterFadeoutHandler));
		}
		
		private IEnumerator DoFadeout(ScreenFade.FadeoutTypes fadeoutType, Action afterFadeoutHandler)
		{
			// Without an animation, completion is signalled at once, the handler runs, and the
			// object is deactivated or destroyed in the same call.
			if (fadeoutType == ScreenFade.FadeoutTypes.None || Animator == null)
			{
				AfterFadeout();
				if (afterFadeoutHandler != null)
				{
					afterFadeoutHandler();
				}
				if (_dontDestroyAfterFadeout)
				{
					gameObject.SetActive(false);
				}
				else
				{
					Destroy(gameObject);
				}
				yield break;
			}

			FadeoutFinished = false;

			Animator.enabled = true;
			Animator.SetTrigger("StartFadeout");
            Animator.SetInteger("FadeoutType", (int)fadeoutType);

			// Waits for AfterFadeout; the object is then always deactivated, and destroyed as well
			// unless the caller asked to keep it.
			while (FadeoutFinished == false)
			{
				yield return null;
			}

			if (afterFadeoutHandler != null)
			{
				afterFadeoutHandler();
			}
			gameObject.SetActive(false);
			if (!_dontDestroyAfterFadeout)
            {
				Destroy(gameObject);
			}
		}

		public void SetFadeinType(ScreenFade.FadeinTypes fadeinType)
		{
			Animator.SetInteger("FadeinType", (int)fadeinType);
		}
		
		public void SetFadeoutType(ScreenFade.FadeoutTypes fadeoutType)
		{
			Animator.SetInteger("FadeoutType", (int)fadeoutType);
		}

		public void AfterFadein()
		{
			FadeinFinished = true;
			// SendMessage targets the components on this GameObject, such as ScreenLogic's
			// handler; by default Unity logs an error when no receiver exists.
			SendMessage("OnAfterFadein");
		}

		public void AfterFadeout()
		{
			FadeoutFinished = true;
			SendMessage("OnAfterFadeout");
		}

		public static Screen GetParentScreen(GameObject go)
		{
			// The search starts at the parent, so a Screen on go itself is ignored and the nearest
			// ancestor wins.
			for (Transform tr = go.transform.parent; tr != null; tr = tr.parent)
			{
				if (tr.GetComponent<Screen>() != null)
				{
					return tr.GetComponent<Screen>();
				}
			}

			return null;
		}
	}
}
