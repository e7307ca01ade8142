/*
 * Runs the match-three board of a battle scene: it builds the slot grid, fills it with gems, drops
 * them in, moves and swaps them, and resolves bursts into cascades. Live gems sit in the Gems list
 * and are found by logical column and row through the indexer, which scans for the gem whose span
 * covers that cell. Logical locations are mostly written at once, while the visible movement runs
 * later as PendingAction objects that callers wait on or yield. Removed gems go inactive into a
 * pool that the Create*Gem methods draw from by type and element. BurstGem repeats analysis,
 * burst, fall and refill until no group is left, recording results per cascade. The Interactive
 * setter turns dragging on and off, together with a countdown that shakes a suggested swap as a
 * hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Gems;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions.GenerateGems;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// Logical X is the column along local x and logical Y is the row along local z, with row 0 at
    /// the lowest z; local y is only used to lift gems above the board plane.
    /// </summary>
    public class GemBoard : MonoBehaviour
    {
        /// <summary>
        /// Height above the board plane at which PopulateRandomGems places new gems; Fadein tweens
        /// every row from this value down to 0.
        /// </summary>
        public const float StartupYOffset = 30;
        /// <summary>
        /// Drop time of the top row in Fadein; the lower rows use shorter fixed durations, so they
        /// land earlier.
        /// </summary>
        public const float StartupGemDropDownDuration = 0.6f;

        /// <summary>
        /// Set by the completion callback of the loading action started in Start; once it is true
        /// both element prefab maps are filled.
        /// </summary>
        public bool GemPrefabsLoadFinished = false;
        /// <summary>
        /// The outer index is the cascade number (0 for bursts caused directly by the move, 1 for
        /// those after the first refill, and so on). Each inner list holds one BurstResults per
        /// burst group, in burst order. DoBurstGems clears and rebuilds it on every run.
        /// </summary>
        public List<List<BurstResults>> BurstResultsLists { get; private set; }

        /// <summary>
        /// Logical grid size; Width, Height, OriginLocal and every coordinate loop read these, so
        /// set them before CreateGemSlotsAndBackground runs.
        /// </summary>
        public int Rows = 6;
        public int Columns = 6;
        /// <summary>
        /// Size of one cell in local units; RowHeight is measured along local z, not y.
        /// </summary>
        public float RowHeight = 1f;
        public float ColumnWidth = 1f;

        /// <summary>
        /// Structure is [Columns, Rows]
        /// </summary>
        [HideInInspector]
        public GameObject[,] GemSlots;

        /// <summary>
        /// Every gem currently on the board. The indexer, falling, shuffling and analysis all
        /// search this list, so a gem removed from it no longer occupies any cell even while its
        /// object is still visible.
        /// </summary>
        [HideInInspector]
        public List<Gem> Gems = new List<Gem>();

        [HideInInspector]
        public List<GameObject> ElementShards = new List<GameObject>();

        public GameObject GemSlotsParent;
        public GameObject GemBoardBackgroundParent;
        
        public GameObject GemSlotPrefab;
        public GameObject NormalGemPrefab;
        public GameObject RowDestroyerGemPrefab;
        public GameObject ColumnDestroyerGemPrefab;
        public GameObject CrossLineExplosionGemPrefab;
        public GameObject PrecisionBombGemPrefab;
        public GameObject GemBoardBackgroundPrefab;

        /// <summary>
        /// Both maps are filled by DoLoadGemPrefabs from the serialized fields below, keyed by
        /// element.
        /// </summary>
        public readonly Dictionary<GlobalCommon.GemElement, GameObject> GemEnergyStreamPrefabMap = new Dictionary<GlobalCommon.GemElement, GameObject>();
        public readonly Dictionary<GlobalCommon.GemElement, GameObject> GemBurstPrefabMap = new Dictionary<GlobalCommon.GemElement, GameObject>();

        public Animator GemBoardBlackOverlay;
        [SerializeField] private GameObject _gemEnergyStreamGold;
        [SerializeField] private GameObject _gemEnergyStreamWood;
        [SerializeField] private GameObject _gemEnergyStreamWater;
        [SerializeField] private GameObject _gemEnergyStreamFire;
        [SerializeField] private GameObject _gemEnergyStreamEarth;
        [SerializeField] private GameObject _gemBurstGold;
        [SerializeField] private GameObject _gemBurstWood;
        [SerializeField] private GameObject _gemBurstWater;
        [SerializeField] private GameObject _gemBurstFire;
        [SerializeField] private GameObject _gemBurstEarth;

        public GameObject CrosslineBombGemBurstPrefab;

        public GameObject CrosslineBombGemShockWavePrefab;

        public GameObject PrecisionBombGemBurstPrefab;

        [Tooltip("The items gems can carry, one for each element")]
        public List<GemItem> GemItemPrefabs = new List<GemItem>();

        /// <summary>
        /// The item prefab of the element, or null when the board has none for it.
        /// </summary>
        public GemItem GetGemItemPrefab(GlobalCommon.GemElement element)
        {
            // Returns the first item whose Element matches, so only the first of any duplicate
            // entries is ever used.
            return GemItemPrefabs.MyFirstOrDefault(item => item.Element == element);
        }

        /// <summary>
        /// Counts down to the swap hint while the board is interactive; null whenever no countdown
        /// runs.
        /// </summary>
        Timer _gemBoardHintCountDownTimer;
        GameObject _gemBoardHintAnimation;

        private bool _interactive;

        public void HideGemSlots(bool hide)
        {
            GemSlotsParent.SetActive(!hide);
            GemBoardBackgroundParent.SetActive(!hide);
        }

        /// <summary>
        /// Inactive gems kept for reuse; SendGemToPool adds to it and the Create*Gem methods take
        /// from it.
        /// </summary>
        private readonly List<Gem> _gemPool = new List<Gem>();

        void Start()
        {
            // Created here, not at declaration, so it stays null until Start has run.
            BurstResultsLists = new List<List<BurstResults>>();

            // The second delegate runs when the load finishes and raises GemPrefabsLoadFinished.
            PendingAction.CreateNew("Gem Board is loading all prefabs", DoLoadGemPrefabs,
                (p) => { GemPrefabsLoadFinished = true; });

            GamePlayContext.Instance.TurnStarted += OnTurnStarted;
            GamePlayContext.Instance.TurnEnded += OnTurnEnded;

            GemBoardBlackOverlay.GetComponent<UnityEngine.UI.Image>().sprite = ResourceManager.LoadAsset<Sprite>("GamePlay", "Common/Textures/Noise_GemboardHold");
        }

        void OnTurnStarted(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
        {
            // The overlay is lifted only for turns of a unit in the local team's formation and
            // shown for every other turn.
            bool myTeamUnitTurn = GamePlayContext.Instance.MyTeamFormation.HasUnit(turn.Unit);
            if (myTeamUnitTurn)
            {
                GemBoardBlackOverlay.SetTrigger("Hide");
            }
            else
            {
                GemBoardBlackOverlay.SetTrigger("Show");
            }
        }

        void OnTurnEnded(IBattleUnitTurn turn)
        {
  
        }

        void OnDestroy()
        {
            GemEnergyStreamPrefabMap.Clear();
            GemBurstPrefabMap.Clear();

            // Stopped and cleared in the same way the Interactive setter does when the board
            // becomes non-interactive.
            if (_gemBoardHintCountDownTimer != null)
            {
                _gemBoardHintCountDownTimer.Stop(false);
                _gemBoardHintCountDownTimer = null;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this can run only once per board instance.
        /// It finishes in its first step and is an iterator only so that a PendingAction can run
        /// it.
        /// </summary>
        IEnumerator DoLoadGemPrefabs()
        {
            GemEnergyStreamPrefabMap.Add(GlobalCommon.GemElement.Gold, _gemEnergyStreamGold);
            GemEnergyStreamPrefabMap.Add(GlobalCommon.GemElement.Wood, _gemEnergyStreamWood);
            GemEnergyStreamPrefabMap.Add(GlobalCommon.GemElement.Water, _gemEnergyStreamWater);
            GemEnergyStreamPrefabMap.Add(GlobalCommon.GemElement.Fire, _gemEnergyStreamFire);
            GemEnergyStreamPrefabMap.Add(GlobalCommon.GemElement.Earth, _gemEnergyStreamEarth);

            GemBurstPrefabMap.Add(GlobalCommon.GemElement.Gold, _gemBurstGold);
            GemBurstPrefabMap.Add(GlobalCommon.GemElement.Wood, _gemBurstWood);
            GemBurstPrefabMap.Add(GlobalCommon.GemElement.Water, _gemBurstWater);
            GemBurstPrefabMap.Add(GlobalCommon.GemElement.Fire, _gemBurstFire);
            GemBurstPrefabMap.Add(GlobalCommon.GemElement.Earth, _gemBurstEarth);

            yield break;
        }

        /// <summary>
        /// Builds one parent action that waits for every gem of the group to burst and, for groups
        /// of four or more, also for a generated power gem. A group of three adds only the burst
        /// actions.
        /// </summary>
        public PendingAction CreateBurstGemGroupPendingActions(BurstGroup burstGroup, int baseComboCount)
        {
            var parentAction = PendingAction.CreateNew<PendingAction>("Bursting Gem Group ");

            foreach (Gem burstingGem in burstGroup.Gems)
            {
                // Flagged before any burst action exists, so the gem already counts as affected
                // while it waits its turn.
                burstingGem.BeingAffected = true;
                // Each gem bursts in its own action, which receives baseComboCount; the parent
                // completes only when all of them have.
                var action = PendingAction.CreateNewWithGenericArg<int>("Burst Gem", burstingGem.Burst, null, baseComboCount);
                parentAction.WaitFor(action);
            }

            // Exactly four gems; five or more take the super gem branch below.
            if (burstGroup.Gems.Count == 4)
            {
                // Count the number of match-4 for score computation
                PlayerStatsManager.Instance.LastGameStats.Match4Count++;

                // Generate a new power gem in coordinates of one of the burst gems
                Gem movedGem = burstGroup.Gems.MyFirstOrDefault(g => g.PlayerMoved);
                int column = burstGroup.Gems.MyFirst().LogicLocation.X;
                // A column destroyer only when all four share the first gem's X, that is a
                // vertical line; a horizontal four gives a row destroyer, because CreateSpecialGem
                // picks RowDestroyerGem when this flag is false.
                bool isColumnDestroyer = burstGroup.Gems.MyAll(g => g.LogicLocation.X == column);

                var generate = PendingAction.CreateNew<GenerateSpecialGem>("Generating special gem");
                generate.IsColumnDestroyer = isColumnDestroyer;
                generate.Element = burstGroup.Gems.MyFirst().Element;

                // A random index is always drawn, but it is used only when no gem carries
                // PlayerMoved. A four made by the swap therefore puts its power gem on the swapped
                // gem's cell, while a cascade four uses a random member.
                int randomIndex = global::Common.Assets.Scripts.Common.Random.Next(0, burstGroup.Gems.Count);
                generate.LogicLocation = movedGem != null ? movedGem.LogicLocation : burstGroup.Gems.MyToList()[randomIndex].LogicLocation;

                var wait = PendingAction.CreateNew<WaitForSecondsAction>("Delay the power gem generation a little");
                // The new gem appears halfway through the default burst time instead of after all
                // bursts finish.
                wait.Seconds = GemBoardSettings.Instance.GemBurstDefaultDuration / 2;
                generate.WaitFor(wait);
                parentAction.WaitFor(generate);
            }
            else if (burstGroup.Gems.Count >= 5)
            {
                // Generate a new super gem in coordinates of middle burst gem
                var generate = PendingAction.CreateNew<GenerateSuperGem>("Generating super gem");
                // A cross-line explosion when the group is made of at least two line groups and
                // none of them is five long, for example an L or T made of two lines of three. One
                // line of five, or any group containing a line of five or more, gives a precision
                // bomb.
                bool isCrossLineExplosion = burstGroup.GemGroups.Count >= 2 && burstGroup.GemGroups.MyAll(gg => gg.Count < 5);
                if (isCrossLineExplosion)
                {
                    PlayerStatsManager.Instance.LastGameStats.Match5CountCrossLine++;
                }
                else
                {
                    PlayerStatsManager.Instance.LastGameStats.Match5CountStraightLine++;
                }
                generate.IsCrossLineExplosion = isCrossLineExplosion;
                // Placement is left to BurstGroup; only the delay and the kind of gem are chosen
                // here.
                generate.LogicLocation = burstGroup.FindLogicLocationForSuperGem();

                var wait = PendingAction.CreateNew<WaitForSecondsAction>("Delay the super gem generation a little");
                wait.Seconds = GemBoardSettings.Instance.GemBurstDefaultDuration / 2;
                generate.WaitFor(wait);

                parentAction.WaitFor(generate);
            }

            return parentAction;
        }

        public GemLocation GetRealGemLocation(Gem gem)
        {
            // Inverts GetLocalPosition from the transform's current position. On a 6x6 board with
            // unit cells, OriginLocal is (-3,0,-3); for a one-cell gem at local x 0.4 the result
            // is 0.4 + 3 - 0.5 = 2.9, which rounds to column 3. Rounding snaps a gem that is
            // mid-move to its nearest cell.
            Vector3 logicPosition = gem.transform.localPosition - OriginLocal - new Vector3(ColumnWidth * gem.ColumnSpan / 2, 0, RowHeight * gem.RowSpan / 2);
            return new GemLocation(Mathf.RoundToInt(logicPosition.x / ColumnWidth), Mathf.RoundToInt(logicPosition.z / RowHeight));
        }

        public void PlaceGemAt(Gem gem, GemLocation location, bool updateLogicLocation, float yOffset = 0f)
        {
            Vector3 position = GetLocalPosition(location, gem.ColumnSpan, gem.RowSpan);
            // The gem is reparented only when it is not already a child, and position is set in
            // the board's local space after that.
            if (gem.transform.parent != transform)
            {
                gem.transform.SetParent(transform);
            }
            // yOffset lifts the gem along local y, above the board plane, without changing its
            // cell.
            gem.transform.localPosition = position + new Vector3(0, yOffset, 0);
            if (updateLogicLocation)
            {
                gem.LogicLocation = location;
            }
        }

        public Gem CreateNormalGem(GlobalCommon.GemElement element, GemLocation logicLocation, float initialAlpha = 1, float yOffset = 0)
        {
            Gem newGem = null;
            // Only the exact type Gem matches, so pooled special gems are never reused as normal
            // ones. The element must also match, because a pooled gem keeps the sprite and Element
            // set when it was first created.
            Gem inPoolGem = _gemPool.FirstOrDefault(g => g.GetType() == typeof(Gem) && g.Element == element);
            if (inPoolGem != null)
            {
                newGem = inPoolGem;
                _gemPool.Remove(newGem);
                newGem.gameObject.SetActive(true);
                newGem.Show();
            }
            else
            {
                newGem = Instantiate(NormalGemPrefab).GetComponent<Gem>();
                // The sprite is chosen by the element's integer value as an index into GemSprites;
                // only fresh instances need this.
                newGem.GemSprite.sprite = newGem.GemSprites[(int) element];
                newGem.Element = element;
            }

            // LogicLocation is set directly here, so PlaceGemAt is told not to set it again.
            newGem.LogicLocation = logicLocation;
            newGem.SetAlpha(initialAlpha);
            PlaceGemAt(newGem, logicLocation, false, yOffset);
            Gems.Add(newGem);
            // Each gem gets a reference back to this board, whether it comes from the pool or from
            // a new instance.
            newGem.SetGemBoard(this);

            return newGem;
        }

        public Gem CreateSpecialGem(bool isColumnDestroyer, GlobalCommon.GemElement element, GemLocation logicLocation, float initialAlpha = 1, float yOffset = 0)
        {
            Gem newGem = null;

            // Reuse needs the exact destroyer type asked for, row destroyer unless
            // isColumnDestroyer, and the same element.
            Gem inPoolGem = _gemPool.FirstOrDefault(g => (isColumnDestroyer ? g.GetType() == typeof(ColumnDestroyerGem) : g.GetType() == typeof(RowDestroyerGem)) && g.Element == element);
            if (inPoolGem != null)
            {
                newGem = inPoolGem;
                _gemPool.Remove(newGem);
                newGem.gameObject.SetActive(true);
                newGem.Show();
            }
            else
            {
                GameObject prefab = isColumnDestroyer ? ColumnDestroyerGemPrefab : RowDestroyerGemPrefab;
                newGem = Instantiate(prefab).GetComponent<Gem>();
                newGem.GemSprite.sprite = newGem.GemSprites[(int) element];
                newGem.Element = element;
            }

            newGem.LogicLocation = logicLocation;
            newGem.SetAlpha(initialAlpha);
            PlaceGemAt(newGem, logicLocation, false, yOffset);
            Gems.Add(newGem);
            newGem.SetGemBoard(this);

            return newGem;
        }

        public Gem CreateSuperGem(bool isCrossLineExplosion, GemLocation logicLocation, float initialAlpha = 1, float yOffset = 0)
        {
            Gem newGem = null;
            // Unlike the other creators this does not match on element, since fresh super gems are
            // always set to Void.
            Gem inPoolGem = _gemPool.FirstOrDefault(g => isCrossLineExplosion ? g.GetType() == typeof (CrossLineExplosionGem) : g.GetType() == typeof (PrecisionBombGem));
            if (inPoolGem != null)
            {
                newGem = inPoolGem;
                _gemPool.Remove(newGem);
                newGem.gameObject.SetActive(true);
                newGem.Show();
            }
            else
            {
                GameObject prefab = isCrossLineExplosion ? CrossLineExplosionGemPrefab : PrecisionBombGemPrefab;
                newGem = Instantiate(prefab).GetComponent<Gem>();
                newGem.Element = GlobalCommon.GemElement.Void;
            }

            newGem.LogicLocation = logicLocation;
            newGem.SetAlpha(initialAlpha);
            PlaceGemAt(newGem, logicLocation, false, yOffset);
            Gems.Add(newGem);
            newGem.SetGemBoard(this);

            return newGem;
        }

        public GameObject CreateGemSlot(GameObject prefab, GameObject parent, GemLocation logicLocation)
        {
            // Slots always span one cell, so each slot is centred on its cell.
            GameObject newGemSlot = Instantiate(prefab.gameObject);
            newGemSlot.transform.SetParent(parent.transform);
            Vector3 position = GetLocalPosition(logicLocation, 1, 1);
            newGemSlot.transform.localPosition = position;

            return newGemSlot;
        }

        public void SwapGem(Gem gem1, Gem gem2, float velocity, Action<Gem, Gem> onSwapGemFinished, string sfxName)
        {

            // Change PlayerMoved attribute to support certain game logics, see comments of "PlayerMoved" for more details.
            gem1.PlayerMoved = !gem1.PlayerMoved;
            // The flag is toggled, not set, so swapping the same pair back returns both flags to
            // their earlier values.
            gem2.PlayerMoved = !gem2.PlayerMoved;

            // Both locations are read before MoveGem runs, because MoveGem with
            // updateLogicLocation true overwrites LogicLocation immediately. The logical swap is
            // therefore complete before either move animates.
            GemLocation gem1Loc = gem1.LogicLocation;
            GemLocation gem2Loc = gem2.LogicLocation;

            PendingAction action1 = MoveGem(gem1, gem2Loc, velocity, true, null);
            PendingAction action2 = MoveGem(gem2, gem1Loc, velocity, true, null);

            PendingAction moveAction;
            if (onSwapGemFinished != null)
            {
                // The callback is attached to the parent action, which gets both gems in their
                // original argument order.
                moveAction = PendingAction.CreateNew<PendingAction>("Swap Gems", p => onSwapGemFinished(gem1, gem2));
            }
            else
            {
                moveAction = PendingAction.CreateNew<PendingAction>("Swap Gems");
            }

            // The parent waits for both moves, so it ends when the slower gem arrives.
            moveAction.WaitFor(action1);
            moveAction.WaitFor(action2);
            var playSfx = PendingAction.CreateNew<PlaySFX>("Play swap gem sfx");
            playSfx.ClipName = sfxName;
        }

        public IEnumerator CreateGemSlotsAndBackground()
        {
            // Indexed [x, y] over Columns by Rows, matching the indexer's coordinate order.
            GemSlots = new GameObject[Columns, Rows];
            GameObject prefab = GemSlotPrefab;

            for (int x = 0; x < Columns; ++x)
            {
                for (int y = 0; y < Rows; ++y)
                {
                    GameObject gemSlot = CreateGemSlot(prefab, GemSlotsParent, new GemLocation(x, y));
                    GemSlots[x, y] = gemSlot;
                }
                // Always wait one frame after every row. More frames may cause the display of the loading screen. 
                // More rows may not use this way, which causes the display of the loading screen
                yield return null; 
            }

            GameObject background = Instantiate(GemBoardBackgroundPrefab);
            background.transform.SetParent(GemBoardBackgroundParent.transform);
            // The background sits at the origin of its parent, not at the board's origin corner.
            background.transform.localPosition = Vector3.zero;

            yield break;
        }

        /// <summary>
        /// Randomly populates all gem slots with gems.
        /// </summary>
        /// <param name="noBurstable">If True, there's will be no bustable gem groups in the initial gem arrangement.</param>
        public IEnumerator PopulateRandomGems(bool noBurstable)
        {
            // Cells are filled column by column from y = 0 upward, so when (x, y) is picked only
            // the cells below it and to its left hold gems; checking those two directions covers
            // every line of three the new gem could end.
            for (int x = 0; x < Columns; ++x)
            {
                for (int y = 0; y < Rows; ++y)
                {
                    GlobalCommon.GemElement element;

                    // If noBurstable == true, then keep generating element until we no longer get a gem with an element
                    // that will cause a match-3 situation immediately.
                    bool matches;
                    do
                    {
                        matches = false;
                        // The upper bound passed is one less than the number of GemElement values.
                        element = (GlobalCommon.GemElement)
                            global::Common.Assets.Scripts.Common.Random
                            .Next(0, Enum.GetValues(typeof (GlobalCommon.GemElement)).Length - 1);
                        if (noBurstable)
                        {
                            // Check down
                            if (this[x, y - 1] != null && this[x, y - 1].Element == element &&
                                this[x, y - 2] != null && this[x, y - 2].Element == element)
                            {
                                matches = true;
                            }
                            // Check left;
                            if (this[x - 1, y] != null && this[x - 1, y].Element == element &&
                                this[x - 2, y] != null && this[x - 2, y].Element == element)
                            {
                                matches = true;
                            }
                        }
                    } while (matches);

                    // Each gem starts StartupYOffset above its cell, waiting for Fadein to lower
                    // it.
                    CreateNormalGem(element, new GemLocation(x, y), 1, StartupYOffset);
                }
                // Always wait one frame after every row. More frames may cause the display of the loading screen. 
                // More rows may not use this way, which causes the display of the loading screen
                yield return null;
            }
            yield break;
        }

        public IEnumerator Fadein()
        {
            bool row0Finished = false;
            bool row1Finished = false;
            bool row2Finished = false;
            bool row3Finished = false;
            bool row4Finished = false;
            bool row5Finished = false;

            // Six tweens, one per row from 5 down to 0, all start on the same frame from
            // StartupYOffset. Their durations step down by 0.06 s, from 0.6 s for row 5 to 0.3 s
            // for row 0, so the bottom row lands first. Each update sets the local y of every gem
            // in its row, and each finish plays the drop sound and sets that row's flag.
            ITweenHelper.ValueTo(
                gameObject,
                StartupYOffset,
                0f,
                StartupGemDropDownDuration,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                (value) =>
                {
                    for (int x = 0; x < Columns; ++x)
                    {
                        // Reads the gem through the indexer on every tween update, so each cell of
                        // this row must hold a gem.
                        Vector3 localPosition = this[x, 5].transform.localPosition;
                        this[x, 5].transform.localPosition = new Vector3(localPosition.x, value, localPosition.z);
                    }
                },
                () =>
                {
                    SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayGem, "GemDropBattleStart");
                    row5Finished = true;
                });
            ITweenHelper.ValueTo(
                gameObject,
                StartupYOffset,
                0f,
                0.54f,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                (value) =>
                {
                    for (int x = 0; x < Columns; ++x)
                    {
                        Vector3 localPosition = this[x, 4].transform.localPosition;
                        this[x, 4].transform.localPosition = new Vector3(localPosition.x, value, localPosition.z);
                    }
                },
                () =>
                {
                    SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayGem, "GemDropBattleStart");
                    row4Finished = true;
                });
            ITweenHelper.ValueTo(
                gameObject,
                StartupYOffset,
                0f,
                0.48f,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                (value) =>
                {
                    for (int x = 0; x < Columns; ++x)
                    {
                        Vector3 localPosition = this[x, 3].transform.localPosition;
                        this[x, 3].transform.localPosition = new Vector3(localPosition.x, value, localPosition.z);
                    }
                },
                () =>
                {
                    SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayGem, "GemDropBattleStart");
                    row3Finished = true;
                });
            ITweenHelper.ValueTo(
                gameObject,
                StartupYOffset,
                0f,
                0.42f,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                (value) =>
                {
                    for (int x = 0; x < Columns; ++x)
                    {
                        Vector3 localPosition = this[x, 2].transform.localPosition;
                        this[x, 2].transform.localPosition = new Vector3(localPosition.x, value, localPosition.z);
                    }
                },
                () =>
                {
                    SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayGem, "GemDropBattleStart");
                    row2Finished = true;
                });
            ITweenHelper.ValueTo(
                gameObject,
                StartupYOffset,
                0f,
                0.36f,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                (value) =>
                {
                    for (int x = 0; x < Columns; ++x)
                    {
                        Vector3 localPosition = this[x, 1].transform.localPosition;
                        this[x, 1].transform.localPosition = new Vector3(localPosition.x, value, localPosition.z);
                    }
                },
                () =>
                {
                    SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayGem, "GemDropBattleStart");
                    row1Finished = true;
                });
            ITweenHelper.ValueTo(
                gameObject,
                StartupYOffset,
                0f,
                0.3f,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                (value) =>
                {
                    for (int x = 0; x < Columns; ++x)
                    {
                        Vector3 localPosition = this[x, 0].transform.localPosition;
                        this[x, 0].transform.localPosition = new Vector3(localPosition.x, value, localPosition.z);
                    }
                },
                () =>
                {
                    SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayGem, "GemDropBattleStart");
                    row0Finished = true;
                });

            // Polls once per frame until all six flags are set, so the coroutine ends about 0.6 s
            // after it starts.
            while (row0Finished == false || row1Finished == false || row2Finished == false || row3Finished == false || row4Finished == false || row5Finished == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Generates gems for all empty gem slots and then animates the creation of the gems with fade-in, etc.
        /// </summary>
        public PendingAction GenerateRamdomGemsForEmptySlots()
        {
            // An empty action that collects the appear animation of every new gem, so callers can
            // wait for the whole refill.
            PendingAction action = PendingAction.CreateEmpty();
            for (int x = 0; x < Columns; ++x)
            {
                var positions = new List<Pair<int>>();
                // Empty cells are collected for the column first, then filled; gems created during
                // the fill would otherwise change the indexer's answers mid-scan.
                for (int y = 0; y < Rows; ++y)
                {
                    if (this[x, y] == null)
                    {
                        positions.Add(new Pair<int>(x, y));
                    }
                }
                foreach (var pos in positions)
                {
                    var element =
                        (GlobalCommon.GemElement)
                            global::Common.Assets.Scripts.Common.Random
                                .Next(0, Enum.GetValues(typeof (GlobalCommon.GemElement)).Length - 1);
                    // Gems start fully transparent and fade in through Appear. Their elements are
                    // not checked against neighbours, so a refill can form new groups, which the
                    // next pass of DoBurstGems then bursts.
                    Gem newGem = CreateNormalGem(element, new GemLocation(pos.First, pos.Second), 0, 0);
                    action.WaitFor(newGem.Appear(GemBoardSettings.Instance.NewGemAppearDuration));
                }
            }

            return action;
        }

        public float Width
        {
            get { return Columns * ColumnWidth; }
        }

        public float Height
        {
            get { return Rows * RowHeight; }
        }

        /// <summary>
        /// Returns the gem whose rectangle, from LogicLocation to LogicLocation plus span minus
        /// one, contains (x, y). A gem at (2,3) with ColumnSpan 2 and RowSpan 1 answers both (2,3)
        /// and (3,3). Each call is a linear scan of Gems, and a cell no gem covers gives null.
        /// </summary>
        public Gem this[int x, int y]
        {
            get
            {
                var location = new GemLocation(x, y);
                return Gems.MyFirstOrDefault(g => g.LogicLocation.X <= location.X && g.LogicLocation.Y <= location.Y &&
                                                   g.LogicLocation.X + g.ColumnSpan - 1 >= location.X &&
                                                   g.LogicLocation.Y + g.RowSpan - 1 >= location.Y);
            }
        }

        public bool Interactive
        {
            // Reads the drag handler's enabled state rather than a stored field.
            get { return GetComponent<GemBoardDragHandler>().enabled; }
            set
            {
                if (value)
                {
                    GetComponent<GemBoardDragHandler>().enabled = value;
                    GetComponent<GemBoardDragHandler>().Disabled = false;

                    // A countdown is created only when none runs, so setting true again does not
                    // restart it.
                    if (_gemBoardHintCountDownTimer == null)
                    {
                        _gemBoardHintCountDownTimer = Timer.Create("Gem board hint count down timer", 8000,
                            false, timer => OnHintCountDownTimerFinished());
                    }
                }
                else
                {
                    // Turning interaction off stops the countdown, removes any shaking hint and
                    // stops the drag handler, in that order.
                    if (_gemBoardHintCountDownTimer != null)
                    {
                        _gemBoardHintCountDownTimer.Stop(false);
                        _gemBoardHintCountDownTimer = null;
                    }
                    HideGemBoardHintAnimation();

                    GetComponent<GemBoardDragHandler>().Stop();
                }
            }
        }

        private void OnHintCountDownTimerFinished()
        {
            // Cleared first; a new countdown is assigned only in the else branch, so the field is
            // null while a hint is showing.
            _gemBoardHintCountDownTimer = null;

            // Only show the game hint if no gem swapping is going to happen right after this point.
            // Otherwise, wait for 8 seconds again.
            if (GetComponent<GemBoardDragHandler>().AllowNewDrag)
            {
                CreateGemBoardHintAnimation();
            }
            else
            {
                _gemBoardHintCountDownTimer = Timer.Create("Gem board hint count down timer", 8000,
                    false, timer => OnHintCountDownTimerFinished());
            }
        }

        private Vector3 OriginLocal
        {
            // The lowest-x, lowest-z corner of the grid in local space, with the grid centred on
            // the transform; for 6x6 unit cells it is (-3,0,-3).
            get { return -new Vector3(Width / 2, 0, Height / 2); }
        }

        private Vector3 OriginWorld
        {
            get { return transform.position - new Vector3(Width / 2, 0, Height / 2); }
        }

        void OnDrawGizmosSelected()
        {
        }

        public PendingAction MoveGem(Gem gem, GemLocation toLocation, float velocity, bool updateLogicLocation, Action<Gem> onArrived)
        {
            // The target is in world space, formed by adding the board's position to the local
            // cell position, and is given to a Rigidbody move at the given velocity.
            Vector3 moveTo = GetLocalPosition(toLocation, gem.ColumnSpan, gem.RowSpan) + transform.position;
            RigidbodyMoveTo action;
            if (onArrived != null)
            {
                action = PendingAction.CreateNew<RigidbodyMoveTo>("Move Gem Action", p => onArrived(gem));
            }
            else
            {
                action = PendingAction.CreateNew<RigidbodyMoveTo>("Move Gem Action");
            }
            action.TheObject = gem.GetComponent<Rigidbody>();
            action.To = moveTo;
            action.Velocity = velocity;

            // The logical location changes when the action is created, before the gem has moved,
            // so the indexer already sees the gem at its destination.
            if (updateLogicLocation)
            {
                gem.LogicLocation = toLocation;
            }

            return action;
        }

        public PendingAction MoveGemFixedDuration(Gem gem, GemLocation toLocation, float duration, bool updateLogicLocation, Action<Gem> onArrived)
        {
            // Both branches create the same action running DoMoveGemFixedDuration; they differ
            // only in whether onArrived is attached as its callback.
            var action = onArrived != null ? PendingAction.CreateNewWithGenericArg<Gem, GemLocation, float>("Gem Move", DoMoveGemFixedDuration, p => onArrived(gem), gem, toLocation, duration) : PendingAction.CreateNewWithGenericArg<Gem, GemLocation, float>("Gem Move", DoMoveGemFixedDuration, null, gem, toLocation, duration);

            if (updateLogicLocation)
            {
                gem.LogicLocation = toLocation;
            }

            return action;
        } 

        IEnumerator DoMoveGemFixedDuration(Gem gem, GemLocation toLocation, float duration)
        {
            // Same world target as MoveGem, reached with a linear tween lasting exactly duration
            // instead of at a set speed.
            Vector3 targetWorldPosition = GetLocalPosition(toLocation, gem.ColumnSpan, gem.RowSpan) + transform.position;
            bool arrived = false;
            ITweenHelper.MoveTo(
                gem.gameObject,
                targetWorldPosition,
                iTween.EaseType.linear,
                duration,
                () => arrived = true,
                0f);
            // Polls each frame until the tween's completion callback sets arrived.
            while (!arrived)
            {
                yield return null;
            }
            yield break;
        }

        public void DestroyGem(Gem gem)
        {
            // Removing the gem from Gems frees its cell for the indexer immediately.
            Gems.Remove(gem);

            SendGemToPool(gem);
        }

        public void SendGemToPool(Gem gem)
        {
            // A gem pooled twice would be handed out twice by the Create*Gem methods; the assert
            // checks for that.
            SellaRo.Assets.Scripts.Client.Common.Debug.Assert(_gemPool.Contains(gem) == false);
            _gemPool.Add(gem);
            // The gem is reset and then deactivated; the Create*Gem methods reactivate it and call
            // Show on reuse.
            gem.Reset();
            gem.gameObject.SetActive(false);
        }

        public PendingAction StartFallingDown(bool needBounce)
        {
            // The parent action waits for every falling gem; the method itself only plans the
            // moves and updates logical rows.
            PendingAction parentAction = PendingAction.CreateNew<PendingAction>("Gems Falling Down");
            for (int x = 0; x < Columns; ++x)
            {
                // Counts the empty cells found so far below the current y in this column, and each
                // gem drops by that count. In a column with gems at rows 0 and 3 and rows 1 and 2
                // empty, the gem at row 3 sees a count of 2 and moves to row 1.
                int emptySlot = 0;
                for (int y = 0; y < Rows; ++y)
                {
                    if (this[x, y] == null)
                    {
                        // current slot has no gem in it
                        ++emptySlot;
                    }
                    else
                    {
                        if (emptySlot != 0)
                        {
                            // currect slot has gem in it, that's fine, move down
                            Gem fallingGem = this[x, y];
                            GemFallingDown action = StartFallingDown(fallingGem, fallingGem.LogicLocation.Y - emptySlot, needBounce);
                            parentAction.WaitFor(action);
                        }
                    }
                }
            }
            // When nothing falls, a 0.3 s wait is returned instead, so a caller yielding on the
            // result still pauses briefly.
            if (parentAction.WaitingFor.Count == 0)
            {
                var delayAction = PendingAction.CreateNew<WaitForSecondsAction>("Delay a bit when no gem is falling down");
                delayAction.Seconds = 0.3f;
                return delayAction;
            }

            return parentAction;
        }

        GemFallingDown StartFallingDown(Gem gem, int targetRow, bool needBounce)
        {
            Vector3 targetPosition = GetLocalPosition(new GemLocation(gem.LogicLocation.X, targetRow), gem.ColumnSpan, gem.RowSpan);

            // Compares local z; a gem already at or below the target gets no action and its
            // LogicLocation stays as it was.
            if (gem.transform.localPosition.z <= targetPosition.z)
            {
                // No need to fall down any more
                return null;
            }

            GemFallingDown action = PendingAction.CreateNew<GemFallingDown>("Gem Falling Down");
            action.theObject = gem.GetComponent<Rigidbody>();
            // The fall distance is the gap in local z, and the bounce distance is scaled by
            // RowHeight.
            action.FallingDistance = gem.transform.localPosition.z - targetPosition.z;
            action.NeedBounce = needBounce;
            action.BounceDistance = RowHeight * GemBoardSettings.Instance.GemBounceStrength;
            action.Gravity = GemBoardSettings.Instance.FallingDownGravity;

            // Set when the action is created, before the fall runs, so later lookups in the same
            // column scan see the gem in its new row.
            gem.LogicLocation = new GemLocation(gem.LogicLocation.X, targetRow);
            return action;
        }

        /// <summary>
        /// Centre of the area a gem of the given span covers: origin corner, plus the cell offset,
        /// plus half the span. On a 6x6 board with unit cells, (0,0) with span 1 gives
        /// (-2.5,0,-2.5), (5,5) gives (2.5,0,2.5), and (0,0) with ColumnSpan 2 gives (-2,0,-2.5).
        /// </summary>
        Vector3 GetLocalPosition(GemLocation location, int gemColumnSpan, int gemRowSpan)
        {
            int x = location.X;
            int z = location.Y;

            return OriginLocal +
                   new Vector3(x*ColumnWidth, 0, z*RowHeight) +
                   new Vector3(ColumnWidth*gemColumnSpan/2, 0, RowHeight*gemRowSpan/2);
        }

        public Vector3 GetWorldPosition(GemLocation location, int gemColumnSpan, int gemRowSpan)
        {
            return GetLocalPosition(location, gemColumnSpan, gemRowSpan) + transform.position;
        }

        public PendingAction BurstGem()
        {
            // Wraps DoBurstGems so callers can wait on the whole chain of bursts, falls and
            // refills.
            return PendingAction.CreateNew("Bursting Gem", DoBurstGems);
        }

        IEnumerator DoBurstGems()
        {
            BurstResultsLists.Clear();

            // This is the combo count used to calculate new positions of gem burst effects before burst-time
            int comboCount = 0;
            // The number of falling ceclency in this round of gem bursting. If it is 0, then Gem Board effects, etc. won't change.
            int cascadeCount = 0;

            // Each outer pass is one cascade: the inner loop bursts groups one at a time until
            // none are left, then gems fall, empty cells refill and cascadeCount rises. For
            // example, a move making two groups whose refill makes one more gives
            // BurstResultsLists[0] with two entries and [1] with one, combo counts 0, 1 and 2, and
            // an exit on the third outer pass, which finds nothing.
            while (true)
            {
                bool newCascade = true;
                while (true)
                {
                    BurstGroup burstGroup = GemBoardAnalyzer.Analyze(this);
                    if (burstGroup == null)
                    {
                        // No busrt groups exits now.

                        // Check if there has been any burst in the current gem board layout
                        if (newCascade)
                        {
                            // Reset gem PlayerMove flag, we don't need this flag for the rest of the game once the player's move has caused cascades
                            foreach (Gem gem in Gems)
                            {
                                gem.PlayerMoved = false;
                            }
                            yield break;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // The inner list for a cascade is added the first time that cascade bursts a
                    // group.
                    if (BurstResultsLists.Count < cascadeCount + 1)
                    {
                        BurstResultsLists.Add(new List<BurstResults>());
                    }
                    BurstResultsLists[cascadeCount].Add(burstGroup.ToBurstResults());

                    PendingAction burstGemsAction = CreateBurstGemGroupPendingActions(burstGroup, comboCount);

                    GemLocation comboMessageGemLocation = burstGroup.FindComboMessageGemLocation();
                    // Both events fire before the burst animation runs; the damage event receives
                    // the one-based cascade number and the results just added.
                    GamePlayContext.Instance.FireComboCountChanged(comboMessageGemLocation, comboCount);
                    GamePlayContext.Instance.FireDamageAccumulatedEvent(cascadeCount + 1, BurstResultsLists[cascadeCount].MyLastOrDefault());

                    // The next analysis runs only after this group's burst action and the pause
                    // that follows have both finished.
                    yield return burstGemsAction.Coroutine;

                    var wait = PendingAction.CreateNew<WaitForSecondsAction>("Delay a little");
                    wait.Seconds = GemBoardSettings.Instance.IntervalBetweenGemBursts;
                    yield return wait.Coroutine;

                    ++comboCount;
                    newCascade = false;
                }

                // Fall, then refill, then count the cascade; the refill's random elements can form
                // the groups the next outer pass finds.
                yield return StartFallingDown(GemBoardSettings.Instance.NeedBounce).Coroutine;

                yield return GenerateRamdomGemsForEmptySlots().Coroutine;

                ++cascadeCount;
                GamePlayContext.Instance.FireCascadeCountChanged(cascadeCount);
            }
        }

        public PendingAction Shuffle()
        {
            return PendingAction.CreateNew("Bursting Gem", DoShuffle);
        }

        IEnumerator DoShuffle()
        {
            // Uses its own System.Random seeded from the clock, not the shared Random used
            // elsewhere on the board.
            var rnd = new System.Random((int)DateTime.Now.Ticks);

            while (true)
            {
                // Random shuffle
                for (int i = 0; i < Gems.Count; ++i)
                {
                    Gem gem1 = Gems[i];
                    Gem gem2 = Gems[rnd.Next(i, Gems.Count)];

                    GemLocation tempLocation = gem1.LogicLocation;
                    gem1.LogicLocation = gem2.LogicLocation;
                    gem2.LogicLocation = tempLocation;
                }

                // Shuffles again until the layout has no row or column burst group.
                if (GemBoardAnalyzer.GetRowBurstGroups(this).Count == 0 && GemBoardAnalyzer.GetColumnBurstGroups(this).Count == 0)
                {
                    // Don't have bust groups, good to go
                    break;
                }
            }

            // Every gem then moves over 0.5 s to its new cell; updateLogicLocation is false
            // because the shuffle has already set the locations.
            PendingAction wait = PendingAction.CreateEmpty();
            for (int i = 0; i < Gems.Count; ++i)
            {
                PendingAction moveGemAction = MoveGemFixedDuration(Gems[i], Gems[i].LogicLocation, 0.5f, false, null);
                wait.WaitFor(moveGemAction);
            }

            yield return wait.Coroutine;
        }

        public void CreateGemBoardHintAnimation()
        {
            if (_gemBoardHintAnimation != null)
            {
                // Animation already created
                return;
            }

            // No hint without a current turn, since the element to aim for comes from the turn's
            // unit.
            if (GamePlayContext.Instance.TurnManager.CurrentTurn == null)
            {
                return;
            }

            GlobalCommon.GemElement element = GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.MajorElement;
            // Looks for swaps that favour the current unit's MajorElement and takes the last one
            // after sorting, the greatest by PotentialGoodSwap's own ordering.
            List<GemBoardAnalyzer.PotentialGoodSwap> swaps = GemBoardAnalyzer.FindAllPossibleSwaps(this, element);
            swaps.Sort();
            GemBoardAnalyzer.PotentialGoodSwap usedSwap = swaps.MyLastOrDefault();

            if (usedSwap == null)
            {
                // Throws when the analyzer finds no swap at all, instead of skipping the hint.
                throw new Exception("There should be at least one possible gem swap!");
            }

            // The swap is vertical when both cells share a column; both gems receive it as Shake's
            // isVertical argument, and their last Shake argument differs.
            bool isVertical = usedSwap.Swap.First.X == usedSwap.Swap.Second.X;

            // The shaking gems are stored so HideGemBoardHintAnimation can stop them later.
            _shakeGem1 = this[usedSwap.Swap.First.X, usedSwap.Swap.First.Y];
            _shakeGem2 = this[usedSwap.Swap.Second.X, usedSwap.Swap.Second.Y];

            _shakeGem1.Shake(0.1f, 0.3f, isVertical, false);
            _shakeGem2.Shake(0.1f, 0.3f, isVertical, true);
        }

        private Gem _shakeGem1;
        private Gem _shakeGem2;

        public void HideGemBoardHintAnimation()
        {
            // Each stored gem is stopped and cleared on its own, so the method does nothing when
            // no hint is showing.
            if (_shakeGem1 != null)
            {
                _shakeGem1.StopShake();
                _shakeGem1 = null;
            }

            if (_shakeGem2 != null)
            {
                _shakeGem2.StopShake();
                _shakeGem2 = null;
            }
        }

        public void GenerateElementShard(GlobalCommon.GemElement element, int enemyIndex)
        {
            int column, row;

            // Picks random cells until one is found whose slot has no ElementShard among its
            // children.
            do
            {
                column = global::Common.Assets.Scripts.Common.Random.Next(0, Columns);
                row = global::Common.Assets.Scripts.Common.Random.Next(0, Rows);
            } while(GemSlots[column, row].GetComponentInChildren<ElementShard>() != null);

            // The shard is instantiated as a child of the chosen slot, and its cell and the index
            // of the dead enemy are recorded on it.
            GameObject shard = ResourceManager.InstantiatePrefab("GamePlay",
                "Common/Prefabs/ElementShard/ElementShard",
                GemSlots[column, row], Vector3.zero, Quaternion.identity);
            ElementShard elementShard = shard.GetComponent<ElementShard>();

            elementShard.DeadEnemyIndex = enemyIndex;
            elementShard.Element = element;
            elementShard.Column = column;
            elementShard.Row = row;
        }
    }
}
