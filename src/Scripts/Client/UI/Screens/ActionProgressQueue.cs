/*
 * Shows the upcoming battle turn order as a horizontal strip of unit portraits and keeps it in
 * step with turn events from GamePlayContext. Unit death, resurrection, speed changes and the
 * start of a first turn or new wave rebuild the strip through Reset. An ordinary turn start
 * instead queues an animated transition that fades out the head item, drops it and appends the
 * next unit. Transitions are chained so each waits for the previous one, and each fires the
 * turn-visual-started event once the strip's head matches the current turn.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;

namespace Scripts.Client.UI.Screens
{
    public class ActionProgressQueue : MonoBehaviour
    {
        /// <summary>
        /// Number of upcoming units requested from the turn manager; the strip shows these plus the
        /// unit whose turn it is.
        /// </summary>
        public const int UnitsCountInActionProgressQueue = 5;

        public ActionProgressQueueItem ItemPrefab;
        public List<ActionProgressQueueItem> Items;
        public VerticalScrollView ScrollView; // 滚动

        /// <summary>
        /// Pending animated shifts, oldest first; Clear stops them and the coroutine removes index
        /// 0 when it finishes.
        /// </summary>
        private readonly List<PendingAction> _transitions = new List<PendingAction>();

        private void Start()
        {
            // Items is created here, so AddNewItem and Clear rely on Start having run first.
            Items = new List<ActionProgressQueueItem>();
            GamePlayContext.Instance.TurnStarted += OnBattleUnitTurnStarted;
            GamePlayContext.Instance.OnUnitDie += OnBattleUnitDie;
            GamePlayContext.Instance.UnitSpeedChanged += OnBattleUnitSpeedChanged;
            GamePlayContext.Instance.UnitResurrected += OnBattleUnitResurrected;
            GamePlayContext.Instance.TurnEnded += OnBattleUnitTurnEnded;
            // Registers this strip so other code can reach it through the context.
            GamePlayContext.Instance.ActionProgressQueue = this;
        }

        private void OnBattleUnitSpeedChanged(BattleUnit unit)
        {
            Reset();
        }

        private void OnBattleUnitDie(BattleUnit unit)
        {
            Reset();
        }

        private void OnBattleUnitResurrected(BattleUnit unit)
        {
            Reset();
        }

        private void OnBattleUnitTurnEnded(IBattleUnitTurn battleUnitTurn)
        {
            // The strip is hidden when our side has no units left, or when no enemies remain and
            // the current wave has reached the last wave configured for this fight.
            var maxWaveCount = GamePlayConfigManager.Instance.GetWaveCount(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder);
            if (GamePlayContext.Instance.MyUnits.Count == 0 ||
                (GamePlayContext.Instance.EnemyUnits.Count == 0 &&
                 GamePlayContext.Instance.CurrentWave >= maxWaveCount))
            {
                this.gameObject.SetActive(false);
            }
        }

        private void OnBattleUnitTurnStarted(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
        {
            Debug.LogWarning("[Turn] In ActionProgressQueue.OnBattleUnitTurnStarted");
            // On a first turn or a new wave the whole order may differ, so the strip is rebuilt
            // rather than shifted.
            if (isFirstTurn || isNewWave)
            {
                Reset();
                // The visual turn start is announced only when the rebuilt head is the acting
                // unit.
                if (Items[0].Unit == GamePlayContext.Instance.TurnManager.CurrentTurn.Unit)
                {
                    GamePlayContext.Instance.FireTurnVisualStartedEvent(GamePlayContext.Instance.TurnManager.CurrentTurn);
                }
                else
                {
                    Debug.LogWarning($"[Turn] Bad! The first item in action progress queue is {Items[0].Unit.Name} but the current turn is {GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Name}");
                }
            }
            else
            {
                // After the head leaves, the unit needing to join is the last one in the freshly
                // computed queue of upcoming units.
                var nextUnits = BattleUnitTurnManager.GetActionProgressQueue(
                    UnitsCountInActionProgressQueue, GamePlayContext.Instance.TurnManager.GetUnits());
                var lastUnit = nextUnits.MyLastOrDefault();
                RemoveFirstAndEnqueueNew(lastUnit);
            }
        }

        /// <summary>
        /// 放弃 Update/OnBattleUnitTurnStarted 中的行动顺序更新方法, 改为每次刷新
        /// 因为行动顺序标签的移动, 使其在 Update 方法调用之前移动到最左边, 然后慢慢的移动回来, 看起来很不顺畅
        /// 另外也不能在 OnBattleUnitTurnStarted 方法中启动动画, 看起来也不顺畅!
        /// 就只能每次完全刷新
        /// </summary>
        private void Reset()
        {
            // Clearing also stops any queued shift animations, so an old transition cannot act on
            // the new list.
            Clear();

            // 断线重连或者恢复校园重置的时候, CurrentTurn 可能是 null
            if (GamePlayContext.Instance.TurnManager.CurrentTurn == null)
            {
                // The strip is left empty here, so Items[0] does not exist until a later rebuild.
                return;
            }

            // The acting unit goes first, followed by the five upcoming units, giving six items.
            AddNewItem(GamePlayContext.Instance.TurnManager.CurrentTurn.Unit);
            var nextUnits = BattleUnitTurnManager.GetActionProgressQueue(
                UnitsCountInActionProgressQueue, GamePlayContext.Instance.TurnManager.GetUnits());
            foreach (var unit in nextUnits)
            {
                AddNewItem(unit);
            }

            // Scrolls back to the start so the acting unit is in view, then marks and pulses it.
            SetNormalizedPosition(0f); // make it to the beginning
            Items[0].ShowMovingStar(true); // show moving star for first item
            Items[0].Pulse(1.5f, 0.3f);
        }

        private void Update()
        {
        }

        public void SetNormalizedPosition(float position)
        {
            ScrollView.NormalizedPosition = position;
        }

        public void RemoveFirstAndEnqueueNew(BattleUnit newUnit)
        {
            // With nothing running, the new transition starts on its own; otherwise it is made to
            // wait for the most recently queued one, so shifts play one at a time in order.
            if (_transitions.Count == 0)
            {
                _transitions.Add(
                    PendingAction.CreateNewWithGenericArg("in transition", DoRemoveFirstAndEnqueueNew, null, newUnit));
            }
            else
            {
                var newTransition = PendingAction.CreateNewWithGenericArg(
                    "in transition", DoRemoveFirstAndEnqueueNew, null, newUnit);
                newTransition.WaitFor(_transitions[_transitions.Count - 1]);
                _transitions.Add(newTransition);
            }
        }

        public void AddNewItem(BattleUnit unit)
        {
            // The prefab's local scale is read before parenting and set again after, with position
            // and rotation reset, so layout placement does not leave the item offset or resized.
            var instance = Instantiate(ItemPrefab.gameObject);
            var origScale = instance.transform.localScale;
            var item = instance.GetComponent<ActionProgressQueueItem>();
            item.Unit = unit;
            // The item is drawn as an enemy when the enemy formation contains the unit.
            item.Initialize(unit.PortriatSpritePath, GamePlayContext.Instance.EnemyTeamFormation.HasUnit(unit), unit.IsBoss);
            ScrollView.AddChildAsLast(instance.GetComponent<LayoutElement>());
            instance.transform.localScale = origScale;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;

            Items.Add(item);
        }

        public void Clear()
        {
            if (_transitions.Count > 0)
            {
                // Pending transitions are stopped newest first, then the list, scroll children and
                // items are emptied together so they stay in step.
                for (var i = _transitions.Count - 1; i >= 0; i--)
                {
                    _transitions[i].Stop();
                }
                _transitions.Clear();
            }
            ScrollView.RemoveAllChildren();
            Items.Clear();
        }


        /// <summary>
        /// Runs as the coroutine of a queued transition and needs at least two items, since it
        /// reads Items[1] before and after the shift.
        /// </summary>
        private System.Collections.IEnumerator DoRemoveFirstAndEnqueueNew(BattleUnit newUnit)
        {
            Debug.LogWarning($"Step 1: item 0 is {Items[0].Unit.Name}, item 1 is {Items[1].Unit.Name}, current turn is {GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Name}");

            // wait for one frame, because 1, the last item of the ScrollView is just added before this method is called, so the LayoutGroup is not updated yet, 2, "index out of bound" will occur below if the first item is removed without wait
            yield return new WaitForEndOfFrame();

            // first move it to the right
            var startPosition = ScrollView.NormalizedPosition;
            // A CanvasGroup is added to the head so it can be faded without changing its children.
            var firstChild = ScrollView.GetChild(0);
            var canvasGroup = firstChild.AddComponent<CanvasGroup>();
            var timeElapsed = 0f;
            var totalTime = 0.3f;
            // Over 0.3 seconds the head fades out while the view scrolls toward 1; at 0.15 seconds
            // alpha is 0.5 and the position is halfway from the start value to 1.
            while (timeElapsed <= totalTime)
            {
                canvasGroup.alpha = Mathf.Lerp(1f, 0f, timeElapsed / totalTime);
                ScrollView.NormalizedPosition = Mathf.Lerp(startPosition, 1f, timeElapsed / totalTime);

                timeElapsed += Time.deltaTime;
                yield return null;
            }
            // Final values are set explicitly because the loop can end before the fraction reaches
            // exactly 1.
            canvasGroup.alpha = 0f;
            ScrollView.NormalizedPosition = 1f;
            Debug.LogWarning($"Step 2: item 0 is {Items[0].Unit.Name}, item 1 is {Items[1].Unit.Name}, current turn is {GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Name}");

            // then remove the first one and add a new one
            ScrollView.RemoveChild(0);
            // The scroll child and Items entry are removed together so index 0 refers to the same
            // unit in both.
            Items.RemoveAt(0);
            AddNewItem(newUnit);
            Debug.LogWarning($"Step 3: item 0 is {Items[0].Unit.Name}, item 1 is {Items[1].Unit.Name}, current turn is {GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Name}");

            // then move it back to the left
            ScrollView.NormalizedPosition = 0f;
            Items[0].ShowMovingStar(true); // show moving star for first item
            Items[0].Pulse(1.5f, 0.3f);

            Debug.LogWarning($"Step 4: item 0 is {Items[0].Unit.Name}, item 1 is {Items[1].Unit.Name}, current turn is {GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Name}");
            // As in the rebuild path, the visual turn start is announced only when the new head is
            // the acting unit.
            if (Items[0].Unit == GamePlayContext.Instance.TurnManager.CurrentTurn.Unit)
            {
                GamePlayContext.Instance.FireTurnVisualStartedEvent(GamePlayContext.Instance.TurnManager.CurrentTurn);
            }
            else
            {
                Debug.LogWarning($"Strange? The first item is {Items[0].Unit.Name} but the current turn is {GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Name}");
            }

            // Index 0 is this transition, since transitions run in the order they were queued.
            _transitions.RemoveAt(0);
        }

        public void Hide()
        {
            // Uses the CanvasGroup on this object to hide or show the strip without disabling it,
            // so event handling continues.
            GetComponent<CanvasGroup>().alpha = 0.0f;
        }

        public void Show()
        {
            GetComponent<CanvasGroup>().alpha = 1.0f;
        }
    }
}
