/*
 * Shows one battle unit as a card and keeps it in step with the battle: health bar and text,
 * element and type icons, ability icons, the target marker and the card's movement tweens. Init
 * fills the visuals from the unit's BattleUnit and subscribes to ability energy changes, Start
 * subscribes to health and target events, and OnDestroy removes all three subscriptions.
 * GamePlayContext raises these events for every unit, so each handler first compares the unit with
 * this card's own BattleUnit and returns if they differ. Update turns a held press into the hero
 * details popup, and OnClicked either picks the attack target or ends an ability's target
 * selection. The movement coroutines poll completion flags set by tween callbacks, so a caller can
 * yield on them until the motion is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Assets.Scripts.Client.GamePlay.Battle;
using Assets.Scripts.Client.GamePlay.Effects;
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.UI.Screens;
using Assets.Scripts.Client.UI.Screens.InGameHUD;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.UI.BasicControls;
using TMPro;

namespace Scripts.Client.GamePlay.Battle
{
    public class HeroCard : MonoBehaviour
    {
        public Color                          FlashEndColor;
        /// <summary>
        /// Filled by Init in the order of the unit's battle abilities. The pulse animations and
        /// OnBattleAbilityTurnCharged read it, so it must be complete before the first energy event
        /// arrives.
        /// </summary>
        public readonly List<BattleAbilityIcon> BattleAbilityIcons = new List<BattleAbilityIcon>();

        // UI references //
        public         ProgressBar                HealthBar;
        public         TMP_Text                   HealthText;
        public         GameObject                 HighlightCover;
        public         DamageTextController       DamageTextController;
        public         Image                      TargetIcon;
        public         Canvas                     TheCanvas;
        public         Image                      CardBase;
        public         Image                      MajorElementIcon;
        public         Image                      MajorElementBgIcon;
        public         Image                      HeroTypeIcon;
        public         Image                      PortraitImage;
        public         GameObject                 BuffPanel;
        public         ShadowController           Shadow;
        public         GameObject                 DeathParticlesPrefab;
        public         GameObject                 DeathGraveStonePrefab;
        public         GameObject                 FrozenLayer;
        public         GameObject                 PoisonedLayer;
        public         GameObject                 BleedingLayer;

        public Image           AbilityIconChain;
        public RectTransform   BattleAbilityIcon1Pos;
        public RectTransform   BattleAbilityIcon2Pos;
        public RectTransform   BattleAbilityIcon3Pos;
        public GameObject      SuperiorPanel;
        public GameObject      InferiorPanel;

        /// <summary>
        /// Init indexes these lists by casting the unit's MajorElement to int, so each element
        /// value used in battle needs an entry at that index or Init throws an out-of-range
        /// exception.
        /// </summary>
        public List<Sprite>    GemElementSprites      = new List<Sprite>();
        public List<Material>  GemElementMaterials    = new List<Material>();

        public List<Sprite> GemBaseSprites = new List<Sprite>();
        public List<Material>  GemBaseMaterials       = new List<Material>();

        /// <summary>
        /// Indexed by the unit's Type cast to int.
        /// </summary>
        public List<Sprite>    HeroTypeSprites        = new List<Sprite>();
        public List<Material>  HeroTypeMaterials      = new List<Material>();

        /// <summary>
        /// Indexed by the unit's Tier cast to int. Init also uses it for the element background and
        /// type icon materials, so all three pieces share the tier look.
        /// </summary>
        public List<Material>  CardBaseMaterials      = new List<Material>();

        public Vector3         ArrowOffset;


        /// <summary>
        /// Set once in Init from FinalHealth and used as the denominator for the health bar
        /// fraction.
        /// </summary>
        private int                        _maxHealth;
        /// <summary>
        /// Non-null only while a bar animation is running. A new health change retargets it instead
        /// of starting a second animation, and its finish callback sets it back to null.
        /// </summary>
        private ProgressBarChange          _healthBarChange;
        private Color                      _bookOriginalColor;
        private List<ITweenHelper>         _cardAnimations = new List<ITweenHelper>();
        private ITweenHelper               _cardFlashAnimation = null;

        /// <summary>
        /// These sorting layer names must exist in the project's sorting layer settings. The card
        /// moves between them to draw above or below the other cards.
        /// </summary>
        private const string AbilityTargetLayerName = "AbilityTargetHeroCard";
        private const string AbilityCasterLayerName = "AbilityCasterHeroCard";
        private const string NormalLayerName = "HeroCards";

        /// <summary>
        /// Long-press state: _pressed is set by OnPointerDown, _pressedTime grows in Update while
        /// the press lasts, and OnPointerUp resets both.
        /// </summary>
        private bool          _pressed;
        private float         _pressedTime;
        private GameObject    _pressProgressBar;
        private ITweenHelper  _progressBarAnimation;
        private bool          _isInTargetSelectionStatus;
        /// <summary>
        /// Holds the popup-opening coroutine from Update until SetupHeroDetailsPopup clears it.
        /// While it is set, OnPointerDown starts no new press.
        /// </summary>
        private Coroutine     _loadPopupCoroutine;

        /// <summary>
        /// The bobbing tween used during target selection, and the position
        /// DoMoveBackFromTargetSelectionPosition returns to.
        /// </summary>
        private ITweenHelper _floatingUpAnimation;
        private Vector3      _originalPosition;

        /// <summary>
        /// A looping tween that never finishes by itself. It has to be stopped by
        /// BackToOriginalPosition, StopAbilityIconPulseAnimation or OnDestroy.
        /// </summary>
        private ITweenHelper _abilityIconPulseAnimation;

        private void Start()
        {
            _isInTargetSelectionStatus = false;

            // The canvas takes the gameplay camera so that it renders and receives pointer events
            // in that camera's view.
            TheCanvas.worldCamera = GamePlayContext.Instance.GamePlayMainCamera;
            GamePlayContext.Instance.UnitHealthChanged += OnHealthChanged;
            GamePlayContext.Instance.UnitSetAsTarget += OnSetAsTarget;
            HideSuperiorInferiorPanel();
            FrozenLayer.SetActive(false);
            PoisonedLayer.SetActive(false);
            BleedingLayer.SetActive(false);
            BuffPanel.SetActive(false);
        }

        /// <summary>
        /// The context may already be gone during scene teardown, so the handlers are only removed
        /// when the instance still exists. iTween.Stop ends every tween still running on this card
        /// so none of them call back into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.UnitHealthChanged -= OnHealthChanged;
                GamePlayContext.Instance.UnitSetAsTarget -= OnSetAsTarget;
                GamePlayContext.Instance.BattleAbilityEnergyChanged -= OnBattleAbilityTurnCharged;
            }

            if (_healthBarChange != null)
            {
                _healthBarChange.Stop(false);
            }

            iTween.Stop(this.gameObject);

            if (_abilityIconPulseAnimation != null)
            {
                _abilityIconPulseAnimation.Stop();
                _abilityIconPulseAnimation = null;
            }
        }

        /// <summary>
        /// Stopping the pulse leaves the icons at whatever scale the tween last set, somewhere
        /// between 1 and 1.1. Each icon is therefore reset to Vector3.one.
        /// </summary>
        public void StopAbilityIconPulseAnimation()
        {
            if (_abilityIconPulseAnimation != null)
            {
                _abilityIconPulseAnimation.Stop();
                _abilityIconPulseAnimation = null;
            }
            foreach (BattleAbilityIcon icon in BattleAbilityIcons)
            {
                icon.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Press timeline: 0.2 s after the press starts the fill bar appears, and its fill tween
        /// runs for 0.5 s. At just over 0.7 s the bar is removed and the details popup opens.
        /// Releasing earlier cancels the whole sequence.
        /// </summary>
        void Update()
        {
            if (_pressed)
            {
                _pressedTime += Time.deltaTime;
                if (_pressedTime > 0.2f && _pressProgressBar == null)
                {
                    CreatePressDownProgressBar();
                }
            }
            // _pressedTime grows only while _pressed is true and is reset on release. So this
            // branch runs once per completed long press, and the zeroing stops it from running
            // again.
            if (_pressedTime > 0.7f)
            {
                _pressed = false;
                _pressedTime = 0;
                DestroyPressDownProgressBar();

                _loadPopupCoroutine = StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen", SetupHeroDetailsPopup, ScreenFade.FadeinTypes.ClassicPopup, true, true, false));
            }
        }

        /// <summary>
        /// Hero data comes from one of three sources. An AI unit takes the campaign AI's monster
        /// data, chosen by row and slot. The local player's unit takes the matching inventory hero.
        /// Any other unit takes the online opponent's front-row or back-row hero with the same
        /// HeroId. First throws if no hero matches, and the `as` casts give null if the opponent is
        /// not of the expected type.
        /// </summary>
        private void SetupHeroDetailsPopup(HeroDetailsPopup popup)
        {
            popup.InGamePlay = true;
            var unit = GetComponent<BattleUnit>();
            if (unit.IsAI)
            {
                var team = GamePlayContext.Instance.GetFriendTeamFormation(unit);
                bool isInFrontRow = team.IsInFrontRow(unit);
                int pos = team.FindUnitPosition(unit);
                popup.HeroData = (GamePlayContext.Instance.Opponent as CampaignAIPlayer).GetMonsterData(isInFrontRow, pos);
                popup.Buffs = unit.GetAllBuffs().ToList();
                popup.IsInFrontRow = isInFrontRow;
                popup.DisplayAbilityUpgrade = false;
            }
            else if (unit.IsLocalPlayer)
            {
                popup.HeroData = ClientUserDataManager.Instance.UserData.InventoryHeroes.First(ih => ih.HeroId == GetComponent<BattleUnit>().Id);
                popup.Buffs = unit.GetAllBuffs().ToList();
                popup.IsInFrontRow = GamePlayContext.Instance.GetFriendTeamFormation(unit).IsInFrontRow(unit);
                popup.DisplayAbilityUpgrade = false;
            }
            else
            {
                var heroId = unit.Id;
                var team = GamePlayContext.Instance.GetFriendTeamFormation(unit);
                bool isInFrontRow = team.IsInFrontRow(unit);
                if (isInFrontRow)
                {
                    popup.HeroData = (GamePlayContext.Instance.Opponent as OnlinePlayer).FrontRowHeroes.Values.First(h => h.HeroId == heroId);
                }
                else
                {
                    popup.HeroData = (GamePlayContext.Instance.Opponent as OnlinePlayer).BackRowHeroes.Values.First(h => h.HeroId == heroId);
                }
                popup.Buffs = unit.GetAllBuffs().ToList();
                popup.IsInFrontRow = isInFrontRow;
                popup.DisplayAbilityUpgrade = false;
            }

            // Clearing the coroutine handle lets OnPointerDown start a new press.
            _loadPopupCoroutine = null;
        }

        /// <summary>
        /// Clamps current health to the range 0 to FinalHealth before making the bar fraction. For
        /// example, with _maxHealth 200: health 150 gives 0.75, and health -10 clamps to 0, which
        /// gives 0 by the explicit zero branch.
        /// </summary>
        private void OnHealthChanged(BattleUnit unit, GemElement element, HealthChangeDetails healthChangeDetails, bool canDelayDisplay)
        {
            if (GetComponent<BattleUnit>() != unit)
            {
                return;
            }

            int health = Mathf.Clamp(unit.CurrentHealth, 0, unit.FinalHealth);
            float newProgress = health == 0 ? 0 : (float)health / _maxHealth;
            // If a bar animation is already running, only its target is moved, so quick successive
            // hits glide to the newest value. Otherwise a new pending action is created with the
            // configured speed.
            if (_healthBarChange == null)
            {
                _healthBarChange = PendingAction.CreateNew<ProgressBarChange>("Health bar progress changing", OnHealthBarChangeFinished);
                _healthBarChange.Speed = BattleSettings.Instance.HealthBarProgressSpeed;
                _healthBarChange.TargetProgress = newProgress;
                _healthBarChange.Bar = HealthBar;
            }
            else
            {
                _healthBarChange.TargetProgress = newProgress;
            }

            HealthText.text = "HP " + health;

            // Floating damage text is shown for every change, using the attacking element and the
            // unit's own element. canDelayDisplay is passed on so the controller can stagger the
            // text.
            DamageTextController.CreateDamageText(element, unit.MajorElement, healthChangeDetails.InitialDamage, healthChangeDetails.FinalDamage, healthChangeDetails.IsCriticalHit, healthChangeDetails.RemoveDebuff, canDelayDisplay);
        }

        private void OnHealthBarChangeFinished(PendingAction action)
        {
            _healthBarChange = null;
        }

        /// <summary>
        /// Call this once per card, before any health event, because _maxHealth is the bar's
        /// denominator. A second call would add more icons and a second energy subscription. The
        /// bar starts full and the text shows FinalHealth.
        /// </summary>
        public void Init(BattleUnit unit, bool isAI = false)
        {
            _maxHealth = unit.FinalHealth;
            HealthBar.Value = 1;
            HealthText.text = "HP " + unit.FinalHealth;

            CardBase.material = CardBaseMaterials[(int)unit.Tier];

            MajorElementIcon.sprite = GemElementSprites[(int)unit.MajorElement];
            MajorElementIcon.material = GemElementMaterials[(int)unit.MajorElement];
            MajorElementBgIcon.sprite = GemBaseSprites[(int)unit.MajorElement];
            MajorElementBgIcon.material = CardBaseMaterials[(int)unit.Tier];

            HeroTypeIcon.sprite = HeroTypeSprites[(int)unit.Type];
            HeroTypeIcon.material = CardBaseMaterials[(int) unit.Tier];

            PortraitImage.sprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", unit.PortriatSpritePath);

            // The target marker starts hidden. It is shown later only through OnSetAsTarget for
            // enemy cards.
            EnableTargetIcon(false);
            List<BattleAbility> abilities = unit.Abilities.OfType<BattleAbility>().ToList();
            // Icon layout depends on the ability count. With zero abilities no icon is created.
            // One ability goes in the middle slot (position 2). Two abilities go in the outer
            // slots (1 and 3). Three or more throw, so the card cannot be set up.
            if (abilities.Count == 0)
            {
            }
            else if (abilities.Count == 1)
            {
                var icon = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/BattleAbilityIcon", BattleAbilityIcon2Pos.gameObject, Vector2.zero).GetComponent<BattleAbilityIcon>();
                // Only non-AI units have icons that charge with energy.
                icon.IsEnergyCharge = !isAI;
                icon.SetupAbility(abilities[0]);
                BattleAbilityIcons.Add(icon);
            }
            else if (abilities.Count == 2)
            {
                var icon1 = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/BattleAbilityIcon", BattleAbilityIcon1Pos.gameObject, Vector2.zero).GetComponent<BattleAbilityIcon>();
                var icon2 = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/BattleAbilityIcon", BattleAbilityIcon3Pos.gameObject, Vector2.zero).GetComponent<BattleAbilityIcon>();
                icon1.IsEnergyCharge = !isAI;
                icon2.IsEnergyCharge = !isAI;
                icon1.SetupAbility(abilities[0]);
                icon2.SetupAbility(abilities[1]);
                BattleAbilityIcons.Add(icon1);
                BattleAbilityIcons.Add(icon2);
            }
            else
            {
                throw new Exception("Only 2 battle abilities are allowed!");
            }

            // Subscribed here, not in Start, because the handler needs the icons created above.
            // OnDestroy removes it.
            GamePlayContext.Instance.BattleAbilityEnergyChanged += OnBattleAbilityTurnCharged;
        }

        public void SetCardBaseHighlight(bool highlight)
        {
            HighlightCover.SetActive(highlight);
        }

        /// <summary>
        /// Only turns one panel on and never turns the other off. To switch from one to the other,
        /// call HideSuperiorInferiorPanel first.
        /// </summary>
        public void DisplaySuperiorInferiorPanel(bool isSuperior)
        {
            if (isSuperior)
            {
                SuperiorPanel.SetActive(true);
            }
            else
            {
                InferiorPanel.SetActive(true);
            }
        }

        public void HideSuperiorInferiorPanel()
        {
            SuperiorPanel.SetActive(false);
            InferiorPanel.SetActive(false);
        }

        /// <summary>
        /// Moves the card toward the attack position while scaling it on x and z (y stays 1). At
        /// the same time it enlarges the parent of each ability icon that can be used. After the
        /// completion flags are set, it starts a looping 1 to 1.1 pulse on the usable icons
        /// themselves. The pulse stays stored until the card goes back.
        /// </summary>
        public IEnumerator DoMoveToAttackPosition(Vector3 targetPosition)
        {
            bool arrived = true;
            bool scaled = false;
            bool abilityScaled = false;

            Vector3[] path = { transform.position, targetPosition };
            ITweenHelper.MoveAlongPath(gameObject, path, iTween.EaseType.linear, iTween.LoopType.none, BattleSettings.Instance.HeroCardPulseDuration, () => { arrived = true; });

            ITweenHelper.ValueTo(
                gameObject,
                1f,
                BattleSettings.Instance.HeroCardPulseScale,
                BattleSettings.Instance.HeroCardPulseDuration,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                value => { transform.localScale = new Vector3(value, 1f, value); },
                () => { scaled = true; });
            ITweenHelper.ValueTo(
                gameObject,
                1f,
                BattleSettings.Instance.HeroCardAbilityIconPulseScale,
                BattleSettings.Instance.HeroCardPulseDuration,
                iTween.LoopType.none,
                iTween.EaseType.linear,
                delegate(float value)
                {
                    // CanUse is checked again on every tween update, so an icon whose ability
                    // becomes unusable mid-tween stops being scaled at its current size.
                    foreach (BattleAbilityIcon icon in BattleAbilityIcons.Where(i => i.Ability.CanUse()))
                    {
                        icon.transform.parent.localScale = new Vector3(value, value, 1f);
                    }
                },
                delegate {
                    abilityScaled = true;
                });

            // Polls once per frame until the tween callbacks have set the flags.
            while (arrived == false || scaled == false || abilityScaled == false)
                yield return null;

            // pulse the ability icon
            _abilityIconPulseAnimation = ITweenHelper.ValueTo(
                gameObject,
                1f,
                1.1f,
                BattleSettings.Instance.HeroCardAbilityIconPulseDuration,
                iTween.LoopType.pingPong,
                iTween.EaseType.easeInOutQuad,
                delegate(float value)
                {
                    foreach (BattleAbilityIcon icon in BattleAbilityIcons.Where(i => i.Ability.CanUse()))
                    {
                        icon.gameObject.transform.localScale = new Vector3(value, value, 1);
                    }
                },
                null);
        }

        /// <summary>
        /// Reverses the attack move. It returns the canvas to the normal sorting layer, stops the
        /// icon pulse and moves back to orignalPosition. If doScaleBack is false, the scale flags
        /// are preset to true so that only the move is waited on.
        /// </summary>
        public IEnumerator BackToOriginalPosition(Vector3 orignalPosition, bool doScaleBack)
        {
            TheCanvas.sortingLayerName = NormalLayerName;

            bool arrived = false;
            bool scaledBack = false;
            bool abilityScaled = false;

            if (_abilityIconPulseAnimation != null)
            {
                _abilityIconPulseAnimation.Stop();
                _abilityIconPulseAnimation = null;
            }

            if (doScaleBack)
            {
                ITweenHelper.ValueTo(
                    gameObject,
                    BattleSettings.Instance.HeroCardPulseScale,
                    1f,
                    BattleSettings.Instance.HeroCardPulseDuration,
                    iTween.LoopType.none,
                    iTween.EaseType.linear,
                    value => { transform.localScale = new Vector3(value, 1f, value); },
                    () => { scaledBack = true; });

                // Takes a snapshot of which icon parents were enlarged (x greater than 1) before
                // the shrink tween changes them. Only those parents are scaled back, and only
                // their icons have their pulse scale reset to one.
                var needToScaleAbilityIcons = BattleAbilityIcons.Select(i => i.transform.parent.localScale.x > 1f).ToList();
                for (int i = 0; i < BattleAbilityIcons.Count; ++i)
                {
                    if (needToScaleAbilityIcons[i])
                    {
                        BattleAbilityIcons[i].transform.localScale = Vector3.one;
                    }
                }

                ITweenHelper.ValueTo(
                    gameObject,
                    BattleSettings.Instance.HeroCardAbilityIconPulseScale,
                    1f,
                    BattleSettings.Instance.HeroCardPulseDuration,
                    iTween.LoopType.none,
                    iTween.EaseType.linear,
                    delegate(float value)
                        {
                            for (int i = 0; i < BattleAbilityIcons.Count; ++i)
                            {
                                if (needToScaleAbilityIcons[i])
                                {
                                    BattleAbilityIcons[i].transform.parent.localScale = new Vector3(value, value, 1f);
                                }
                            }
                        },
                    delegate {
                        abilityScaled = true;
                    });

                
            }
            else
            {
                scaledBack = true;
                abilityScaled = true;
            }

            // The return move runs in both branches, and the coroutine finishes only when the move
            // and any scale-back tweens have reported completion.
            Vector3[] path = {transform.position, orignalPosition};
            ITweenHelper.MoveAlongPath(gameObject, path, iTween.EaseType.linear, iTween.LoopType.none, BattleSettings.Instance.HeroCardPulseDuration, () => { arrived = true; });

            while (arrived == false || scaledBack == false || abilityScaled == false)
                yield return null;
        }

        /// <summary>
        /// Wraps the coroutine in a PendingAction so the action queue can run it, passing
        /// targetPosition as its argument.
        /// </summary>
        public PendingAction MoveToTargetSelectionPosition(Vector3 targetPosition)
        {
            return PendingAction.CreateNewWithGenericArg("Move To Target Selection Position", DoMoveToTargetSelectionPosition, null, targetPosition);
        }

        /// <summary>
        /// Stops the bobbing but leaves the card where it is. Moving back is a separate pending
        /// action.
        /// </summary>
        public void TargetSelectionFinished()
        {
            if (_floatingUpAnimation != null)
            {
                _floatingUpAnimation.Stop();
                _floatingUpAnimation = null;
            }
        }

        public PendingAction MoveBackFromTargetSelectionPosition()
        {
            return PendingAction.CreateNew("Move Back From Target Selection Position", DoMoveBackFromTargetSelectionPosition);
        }

        /// <summary>
        /// Lifts the card and its buffs onto the target sorting layer and records the current
        /// position for the later move back. Each call should be paired with a move back, because a
        /// second call would record the already-moved position. The bobbing starts in the arrival
        /// callback so it begins at the target point.
        /// </summary>
        private IEnumerator DoMoveToTargetSelectionPosition(Vector3 targetPosition)
        {
            TheCanvas.sortingLayerName = AbilityTargetLayerName;
            foreach (UnitBuff buff in GetComponent<BattleUnit>().GetAllBuffs())
            {
                buff.SetSortingLayer(AbilityTargetLayerName);
            }
            bool arrived = false;
            _originalPosition = transform.position;
            Vector3[] path = { transform.position, targetPosition };
            ITweenHelper.MoveAlongPath(
                gameObject, 
                path, 
                iTween.EaseType.linear, 
                iTween.LoopType.none, 
                BattleSettings.Instance.HeroCardGoToTargetSelectionDuration, 
                () => { arrived = true;

                    // Ping-pongs between 0 and 1 every 0.4 s, so the card bobs between
                    // targetPosition and 0.15 units above it.
                    _floatingUpAnimation = ITweenHelper.ValueTo(
                        gameObject,
                        0f,
                        1f,
                        0.4f,
                        iTween.LoopType.pingPong,
                        iTween.EaseType.easeInOutSine,
                        delegate(float value)
                            {
                                transform.position = targetPosition + new Vector3(0f, value * 0.15f, 0f);
                            });
                }
            );

            while (arrived == false)
                yield return null;
        }

        /// <summary>
        /// Restores the normal sorting layer on the canvas and on every buff. It stops the bobbing
        /// before the move so the two tweens do not both write the position.
        /// </summary>
        public IEnumerator DoMoveBackFromTargetSelectionPosition()
        {
            TheCanvas.sortingLayerName = NormalLayerName;
            foreach (UnitBuff buff in GetComponent<BattleUnit>().GetAllBuffs())
            {
                buff.SetSortingLayer(NormalLayerName);
            }
            bool arrived = false;
            if (_floatingUpAnimation != null)
            {
                _floatingUpAnimation.Stop();
                _floatingUpAnimation = null;
            }
            // Returns to the position saved by DoMoveToTargetSelectionPosition.
            Vector3[] path = { transform.position, _originalPosition };
            ITweenHelper.MoveAlongPath(
                gameObject,
                path,
                iTween.EaseType.linear,
                iTween.LoopType.none,
                BattleSettings.Instance.HeroCardMoveBackFromTargetSelectionDuration,
                () => { arrived = true; }
            );

            while (arrived == false)
                yield return null;
        }

        public void MoveToAbilityCasterLayer()
        {
            TheCanvas.sortingLayerName = AbilityCasterLayerName;
        }

        public void MoveBackToNormalLayer()
        {
            TheCanvas.sortingLayerName = NormalLayerName;
        }

        /// <summary>
        /// Hides the shadow together with the canvas so no shadow is left on screen without its
        /// card.
        /// </summary>
        public void SetVisible(bool visible)
        {
            TheCanvas.enabled = visible;
            Shadow.gameObject.SetActive(visible);
        }

        /// <summary>
        /// During target selection a tap is handled by OnClicked, so no long press starts. A press
        /// is also ignored while the popup is still loading.
        /// </summary>
        public void OnPointerDown()
        {
            if (GetComponent<BattleUnit>().IsInTargetSelectionStatus)
            {
                return;
            }
            if (_loadPopupCoroutine == null)
            {
                _pressed = true;
            }
        }

        public void OnPointerUp()
        {
            _pressed = false;
            _pressedTime = 0;
            DestroyPressDownProgressBar();
        }

        /// <summary>
        /// The fill bar is created as a child of the card. Its fill tween runs from 0 to 1 over 0.5
        /// s, and when it completes it destroys the bar itself and clears both fields.
        /// </summary>
        private void CreatePressDownProgressBar()
        {
            _pressProgressBar = ResourceManager.InstantiatePrefab("Menu", "Common/Controls/HeroCardPressProgressBar", this.gameObject, true);

            _progressBarAnimation = ITweenHelper.ValueTo(
                _pressProgressBar,
                0f,
                1f,
                0.5f,
                iTween.LoopType.none,
                iTween.EaseType.easeInOutQuad,
                value => { _pressProgressBar.GetComponentInChildren<Image>().fillAmount = value;},
                ()=>{ GameObject.Destroy(_pressProgressBar);
                    _pressProgressBar = null;
                    _progressBarAnimation = null;
                }
            );
        }

        /// <summary>
        /// The fields are non-null only while the bar exists. The tween is stopped before the
        /// object is destroyed so its update callback no longer touches the bar.
        /// </summary>
        private void DestroyPressDownProgressBar()
        {
            if (_pressProgressBar != null)
            {
                _progressBarAnimation.Stop();
                GameObject.Destroy(_pressProgressBar);
                _pressProgressBar = null;
                _progressBarAnimation = null;
            }
        }

        /// <summary>
        /// During target selection a click only reports this unit as the chosen target. Otherwise
        /// it retargets the current turn's unit, but only when that unit is on the local team, the
        /// clicked unit is alive and it is not already the target.
        /// </summary>
        public void OnClicked()
        {
            if (GetComponent<BattleUnit>().IsInTargetSelectionStatus)
            {
                GamePlayContext.Instance.FireTargetSelectionFinished(this.GetComponent<BattleUnit>());
                return;
            }
            BattleUnit attacker = GamePlayContext.Instance.TurnManager.CurrentTurn.Unit;
            if (GamePlayContext.Instance.MyTeamFormation.HasUnit(attacker) == false)
            {
                return;
            }
            BattleUnit target = GetComponent<BattleUnit>();
            if (target.Alive == false)
            {
                return;
            }
            if (target == attacker.TargetUnit)
            {
                return;
            }
            // The target must be an enemy and a valid target for the attacker's normal ability,
            // which depends on whether that ability is ranged.
            if (GamePlayContext.Instance.EnemyTeamFormation.HasUnit(target) && GamePlayContext.Instance.IsValidAttackTarget(attacker, target, attacker.NormalAbility.IsRangeAttack))
            {
                // Online, the old marker is cleared, the new one is shown and the choice is sent
                // as a command. Offline, the attacker's target is set directly and this card's
                // marker is shown.
                if (GamePlayContext.Instance.IsOnlineMode)
                {
                    GamePlayContext.Instance.FireUnitSetAsTarget(attacker.TargetUnit, false);
                    GamePlayContext.Instance.FireUnitSetAsTarget(target, true);
                    (GamePlayContext.Instance.TurnManager.CurrentTurn as OnlineBattleUnitTurn).CallCmdSetUnitTarget(attacker.Id, target.Id);
                }
                else
                {
                    GamePlayContext.Instance.FireUnitSetAsTarget(attacker.TargetUnit, false);
                    attacker.TargetUnit = target;
                    OnSetAsTarget(this.GetComponent<BattleUnit>(), true);
                }
                SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ButtonClick");
            }
            else
            {
                SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "TargetError");
                // Reports whether the clicked unit is on the player's own team, so the listener
                // can tell a friendly click apart from an invalid enemy.
                GamePlayContext.Instance.FireInvalidMeleeTargetClicked(GamePlayContext.Instance.MyTeamFormation.HasUnit(target));
            }
        }

        /// <summary>
        /// Target markers are shown only on enemy cards. Events for friendly units reach this
        /// method but change nothing.
        /// </summary>
        private void OnSetAsTarget(BattleUnit unit, bool isTarget)
        {
            BattleUnit target = GetComponent<BattleUnit>();
            if (target != unit)
            {
                return;
            }
            if (GamePlayContext.Instance.EnemyTeamFormation.HasUnit(target))
            {
                EnableTargetIcon(isTarget);
            }
        }

        private void EnableTargetIcon(bool enable)
        {
            TargetIcon.gameObject.SetActive(enable);
        }

        /// <summary>
        /// Forwards an energy change to the icon for that ability. A null lookup result means Init
        /// created no icon for the ability, and the method throws instead of ignoring it.
        /// </summary>
        public void OnBattleAbilityTurnCharged(BattleAbility ability, int newTurnCount)
        {
            if (GetComponent<BattleUnit>() != ability.Unit)
            {
                return;
            }

            var icon = BattleAbilityIcons.MyFirstOrDefault(bai => bai.Ability == ability);
            if (icon == null)
            {
                throw new UnityException(string.Format("The {0} ability icon doesn't exist", ability.Name));
            }

            icon.OnAbilityCharged(ability, false);
        }

        /// <summary>
        /// Unlike SetVisible, this deactivates the canvas GameObject and leaves the shadow
        /// unchanged.
        /// </summary>
        public void SetCanvasVisible(bool visible)
        {
            TheCanvas.gameObject.SetActive(visible);
        }

        private List<ITweenHelper> FlashAndShake(Color startColor, Color endColor, float flashInterval)
        {
            return null;
        }

        private ITweenHelper Flash(Color startColor, Color endColor, float flashInterval)
        {
            return null;
        }


        /// <summary>
        /// The values passed to DamageTextController by OnHealthChanged: damage before and after
        /// modifiers, whether the hit was critical, and whether a debuff was removed.
        /// </summary>
        public class HealthChangeDetails
        {
            public int InitialDamage;
            public int FinalDamage;
            public bool IsCriticalHit;
            public bool RemoveDebuff;
        }
    }
}
