using System.Collections;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// One gem on the board. GemBoard creates, places, moves and pools it. LogicLocation is the
    /// cell the gem belongs to; it is set when a move starts, so it may run ahead of the transform
    /// while the gem is still on its way there.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Gem : MonoBehaviour
    {
        public GlobalCommon.GemElement Element;

        [Tooltip("Energy charged into the abilities of the gem's element when it bursts")]
        public int Energy = 1;

        [Tooltip("Damage this gem adds to the burst group it bursts with")]
        public int BaseDamage = 10;

        [Tooltip("Number of columns the gem covers")]
        public int ColumnSpan = 1;

        [Tooltip("Number of rows the gem covers")]
        public int RowSpan = 1;

        public SpriteRenderer GemSprite;

        [Tooltip("The gem sprites, indexed by element")]
        public Sprite[] GemSprites;

        [Tooltip("Sorting layer of the gem while the player drags it")]
        public string DraggedSortingLayerName = "DraggedGem";

        [HideInInspector]
        public GemLocation LogicLocation;

        /// <summary>
        /// True for a gem the player has just swapped: a group of four makes its line destroyer at
        /// this gem, a single line of five its super gem. GemBoard.SwapGem toggles it, so a swap
        /// back clears it, and GemBoard clears it on every gem when the move's cascades end.
        /// </summary>
        [HideInInspector]
        public bool PlayerMoved;

        /// <summary>
        /// Claimed by a burst (its group, or an explosion) that has not reached it yet; other
        /// bursts leave it alone.
        /// </summary>
        [HideInInspector]
        public bool BeingAffected;

        [HideInInspector]
        public bool Bursting;

        [HideInInspector]
        public GemItem TheItem;

        public GemBoard Board { get; private set; }

        private string _normalSortingLayerName = "Default";
        private Coroutine _shakeCoroutine;
        private Vector3 _shakeRestPosition;

        void Awake()
        {
            if (GemSprite != null)
            {
                _normalSortingLayerName = GemSprite.sortingLayerName;
            }
        }

        public void SetGemBoard(GemBoard board)
        {
            Board = board;
        }

        /// <summary>
        /// Distance in slots along the board, e.g. 3 for a gem three columns away in the same row.
        /// </summary>
        public static int Distance(Gem gem1, Gem gem2)
        {
            return Mathf.Abs(gem1.LogicLocation.X - gem2.LogicLocation.X) + Mathf.Abs(gem1.LogicLocation.Y - gem2.LogicLocation.Y);
        }

        public override string ToString()
        {
            return string.Format("Gem {2}[{0}, {1}]", LogicLocation.X, LogicLocation.Y, Element);
        }

        public virtual void Show()
        {
            SetRenderersEnabled(true);
        }

        public virtual void Hide()
        {
            SetRenderersEnabled(false);
        }

        private void SetRenderersEnabled(bool enabledValue)
        {
            foreach (var gemRenderer in GetComponentsInChildren<Renderer>())
            {
                gemRenderer.enabled = enabledValue;
            }
        }

        public void SetAlpha(float alpha)
        {
            if (GemSprite == null)
            {
                return;
            }
            Color color = GemSprite.color;
            color.a = alpha;
            GemSprite.color = color;
        }

        /// <summary>
        /// Fades the gem in from transparent over duration seconds.
        /// </summary>
        public PendingAction Appear(float duration)
        {
            return PendingAction.CreateNewWithGenericArg<float>("Gem Appear", DoAppear, null, duration);
        }

        private IEnumerator DoAppear(float duration)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                SetAlpha(elapsed / duration);
                yield return null;
                elapsed += Time.deltaTime;
            }
            SetAlpha(1f);
        }

        /// <summary>
        /// Highlights the gem and lifts it above the others while the player drags it.
        /// </summary>
        public void SetDragged(bool dragged)
        {
            if (GemSprite != null)
            {
                Color color = dragged ? GemBoardSettings.Instance.DraggedGemMainColor : Color.white;
                color.a = GemSprite.color.a;
                GemSprite.color = color;
            }
            SetSortingLayer(dragged ? DraggedSortingLayerName : _normalSortingLayerName);
        }

        protected virtual void SetSortingLayer(string sortingLayerName)
        {
            if (GemSprite != null)
            {
                GemSprite.sortingLayerName = sortingLayerName;
            }
        }

        /// <summary>
        /// Moves the gem back and forth around its place, along the columns or the rows, until
        /// StopShake. amount is the farthest it goes, period the seconds of one back-and-forth;
        /// reverse starts it the other way, so two gems shaken in opposite senses meet and part.
        /// </summary>
        public void Shake(float amount, float period, bool isVertical, bool reverse)
        {
            StopShake();
            _shakeRestPosition = transform.localPosition;
            Vector3 axis = isVertical ? Vector3.forward : Vector3.right;
            _shakeCoroutine = StartCoroutine(DoShake(amount * (reverse ? -1f : 1f), period, axis));
        }

        private IEnumerator DoShake(float amount, float period, Vector3 axis)
        {
            float elapsed = 0f;
            while (true)
            {
                transform.localPosition = _shakeRestPosition + axis * (amount * Mathf.Sin(2f * Mathf.PI * elapsed / period));
                yield return null;
                elapsed += Time.deltaTime;
            }
        }

        /// <summary>
        /// Ends a shake and puts the gem back where it started.
        /// </summary>
        public void StopShake()
        {
            if (_shakeCoroutine == null)
            {
                return;
            }
            StopCoroutine(_shakeCoroutine);
            _shakeCoroutine = null;
            transform.localPosition = _shakeRestPosition;
        }

        /// <summary>
        /// Plays the burst: the gem leaves the board's gem list, its element's burst effect plays
        /// where it is, the burst event fires while the gem is still readable, and once the burst
        /// duration has passed the gem goes back to the pool.
        /// </summary>
        public virtual IEnumerator Burst(int comboCount)
        {
            // Every gem of a group plays the combo's sound; the copies are played quieter.
            StartBurst(Board.GemBurstPrefabMap[Element], "BurstCombo" + Mathf.Min(comboCount + 1, 10), 1f);

            yield return new WaitForSeconds(GemBoardSettings.Instance.GemBurstDefaultDuration);

            Board.SendGemToPool(this);
        }

        /// <summary>
        /// The start of every burst: the gem leaves the board's gem list, the burst effect plays
        /// where it is, the gem hides, its sound plays and the burst event fires.
        /// </summary>
        protected void StartBurst(GameObject burstPrefab, string clipName, float volumeScale)
        {
            Bursting = true;
            Board.Gems.Remove(this);

            GameObject explosion = Instantiate(burstPrefab);
            explosion.transform.position = transform.position;
            explosion.transform.SetParent(Board.transform, true);
            Hide();

            PlaySFX burstSfx = PendingAction.CreateNew<PlaySFX>("Play burst sfx");
            burstSfx.ClipName = clipName;
            burstSfx.VolmeScale = volumeScale;
            burstSfx.ScaleDownWhenConflict = true;

            GamePlayContext.Instance.FireBurstingGemEvent(this);
        }

        /// <summary>
        /// Clears what the gem did on the board, so the pool can hand it out again.
        /// </summary>
        public virtual void Reset()
        {
            StopShake();
            Bursting = false;
            BeingAffected = false;
            PlayerMoved = false;
            SetAlpha(1f);
            if (TheItem != null)
            {
                Destroy(TheItem.gameObject);
                TheItem = null;
            }
        }
    }
}
