using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using System.Collections;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Scripts.Client.GamePlay.Battle
{
    /// <summary>
    /// Drives one unit's whole turn as a pending action. The order of steps inside DoThings is part
    /// of the battle rules.
    /// </summary>
    public class BattleUnitTurn : PendingAction, IBattleUnitTurn
    {
		public bool IsFirstTurn {
			get;
			set;
		}
        public bool IsNewWave {
            get;
            set;
        }

        public BattleUnit Unit
        {
            get;
            set;
        }

		public SellaRo.Assets.Scripts.Client.GamePlay.Battle.IBattleUnitController Controller {
			get;
			set;
		}

        public GameObject GetGameObject()
        {
            return gameObject;
        }

		/// <summary>
		/// Ends the turn without running the usual end-of-turn events or the end-of-game check.
		/// </summary>
		public void ForceDestroyTurn()
		{
			Unit.OnMyTurnFinished();
			Destroy((Controller as MonoBehaviour).gameObject);
			Stop();
		}

		protected override IEnumerator DoThings()
		{
			// Auras are started for every unit at the start of the battle and again at each new
			// wave. Abilities triggered before the battle starts run only once, on the first turn.
			if (IsFirstTurn || IsNewWave) {
				foreach (var unit in GamePlayContext.Instance.TurnManager.GetUnits())
				{
					Aura.ActivateAuras(unit);
					if (IsFirstTurn) {
						// Handle PassiveAbility:
						foreach (var passiveAbility in unit.Abilities.OfType<PassiveAbility>()) 
						{
							if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.BeforeBattleStarts) 
							{
								passiveAbility.Use (new OnlinePassiveAbilityTriggeredEmptyArgs ());
							}
						}
					}
				}
			}
			if (IsFirstTurn) {
				GamePlayContext.Instance.ActivateBattleFormationBuff (true, (GamePlayContext.Instance.Me as SellaRo.Assets.Scripts.Client.GamePlay.LocalPlayer).UsedFormationType);
			}
            Unit.OnMyTurnStarted();
            GamePlayContext.Instance.FireTurnStartedEvent(this, IsFirstTurn, IsNewWave);

            // We update gui (and it may take a long time), so we wait for a little moment to allow previous animation to finish, 
            // e.g. we need to wait for all attack abilities (the total time can be obtained by calling
            // GetTotalDurationForUnitHitEffectAnimation()), so that if dead units will not appear as disappearing self while being hit.
            // Although ultimately we need good separation the GUI and the real game logic (we will do that in future by refactoring), it would require 
            // significant refactoring efforts. For now we will just do the temporary hack.
            if (IsFirstTurn || IsNewWave) {
                var wait = PendingAction.CreateNew<WaitForSecondsAction>("Delay a little");
                wait.Seconds = 0.8f;
                yield return wait.Coroutine;
            }

            // Handle BeforeTurnStartsAndHpBelowPercentage:
            foreach (var passiveAbility in Unit.Abilities.OfType<PassiveAbility>())
            {
                if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.BeforeTurnStartsAndHpBelowPercentage)
                {
                    // Passes health as a fraction between 0 and 1, for example 30 of 120 gives
                    // 0.25. FinalHealth must not be zero.
                    float currentHp = (float)Unit.CurrentHealth / Unit.FinalHealth;
                    passiveAbility.Use(new OnHpDownToPercentageArgs(0f, currentHp));
                }
            }
			// Always target to the most front character.
			if (Unit.TargetUnit == null || !Unit.TargetUnit.Alive)
			{
				// Keeps the current target while it is alive. Otherwise it picks the first valid
				// unit of the opposing formation, which may be null if none is left.
				Unit.TargetUnit = GamePlayContext.Instance.GetOpponentTeamFormation(Unit).GetFirstValidUnit();
			}
			GamePlayContext.Instance.FireUnitSetAsTarget(Unit.TargetUnit, true);
			// Waits frame by frame until the prepare animation has finished, so the dialogue and
			// the health changes play after it.
			while(!Unit.PrepareAttackAnimationFinished){
				yield return null;
			}
			if (IsFirstTurn) {
				// Show dialogue after or before the first turn animation has started.
				yield return PendingAction.CreateNew("Show dialogue before wave 1", GamePlayContext.Instance.ShowDialogueBeforeWave).Coroutine;
				yield return PendingAction.CreateNew("Show tutorials before wave 1", GamePlayContext.Instance.ShowTutorialBeforeWave).Coroutine;
		}
            // Energy regeneration is applied before damage or healing over time. Both happen even
            // if the unit then dies and cannot act.
            yield return EnergyChangedBeforeTurnStarted().Coroutine;
            yield return HealthChangedBeforeTurnStarted().Coroutine;

            // Only let the controller act while the unit is alive, and don't destroy the turn controller object immediately.
            // (we must guarantee that the turn controllers will all discover next turn manager change correctly.)
			if (Unit.Alive)
			{
            	yield return StartCoroutine(Controller.DoThings());
                // Buffs tick only after a living unit has acted. A unit that died before acting
                // never ticks its buffs.
                UpdateBuffs(Unit);
			}
			Unit.OnMyTurnFinished();
			GamePlayContext.Instance.FireUnitSetAsTarget(Unit.TargetUnit, false);
			// We only destroy controller object but not the unit object within it immediately, because we still need the unit object to do some cleanup
			// work, such as use up all pending hit abilities.
			Destroy((Controller as MonoBehaviour).gameObject);
			if (!Unit.Alive)
			{
				// OK, if a unit is dead, we know what to do.
				Destroy(Unit.gameObject);
			}
			GamePlayContext.Instance.FireTurnEndedEvent(this);			
			// Runs after the turn-ended event, so listeners still see this turn before a wave or
			// end-game change.
			GamePlayContext.Instance.CheckAndHandleEndGameOrNextWave();

			// Clears CurrentTurn only if it still points to this turn. The end-game or next-wave
			// handling may already have set a different turn.
			if (GamePlayContext.Instance.TurnManager.CurrentTurn == (object)this)
			{
				GamePlayContext.Instance.TurnManager.CurrentTurn = null;
			}
		}

		private PendingAction HealthChangedBeforeTurnStarted()
		{
			var args = new List<BattleUnit.HealthChangedArgs>();

			var dmgBuffs = Unit.StatusEffects.MyWhere(effect => effect is IInflictDamageEachTurnBeforeActionBuff).Cast<IInflictDamageEachTurnBeforeActionBuff>().MyToList();
			foreach (var buff in dmgBuffs)
			{
				// Damage is passed as a negative amount. HealthChange keeps the entry even when
				// the damage is 0.
				args.Add(new BattleUnit.HealthChangedArgs(-buff.DamageEachTurn, buff.GemElement, hitEffectType: BattleAbility.GetHitEffectTypeFromElement(buff.GemElement)));
			}

			var gainHpBuffs = Unit.StatusEffects.MyWhere(effect => effect is GainHPEachTurnBeforeActionBuff).Cast<GainHPEachTurnBeforeActionBuff>().MyToList();
			foreach (var buff in gainHpBuffs)
			{
				// Heals a percentage of FinalHealth, rounded down, and never less than 1. For
				// example 5% of 90 gives 4.5, which becomes 4, and 1% of 50 gives 0.5, which is
				// raised to 1.
				int hpGain = UnityEngine.Mathf.Max(1, (int)(Unit.FinalHealth * buff.GainHPPercentage / 100f));
				args.Add(new BattleUnit.HealthChangedArgs(hpGain, buff.GemElement, hitEffectType: BattleAbility.HitEffectType.Heal));
			}

            return Unit.HealthChange(args);
		}

        private PendingAction EnergyChangedBeforeTurnStarted()
        {
            // Adds together every regeneration effect. A total of zero skips both the buff and the
            // delay.
            int totalEnergyRegen = Unit.StatusEffects.MyWhere(effect => effect is EnergyRegeneration).Cast<EnergyRegeneration>().Sum(eg => eg.EnergyChargeEachTurn);
            if (totalEnergyRegen == 0)
                return PendingAction.CreateEmpty();
            GainEnergy gainEnergy = Unit.AddUnitBuff<GainEnergy>();
            // Adds the combined regeneration as a single GainEnergy buff, then waits briefly so
            // the energy charge can be seen.
            gainEnergy.SetValue(totalEnergyRegen, -1);
            gainEnergy.OnAdded();
            var wait = PendingAction.CreateNew<WaitForSecondsAction>("Wait for energy charge");
            wait.Seconds = 0.2f;
            return wait;
        }

        private void UpdateBuffs(BattleUnit unit)
        {
            // Works on a copied list, so buffs can be changed while the loop runs. A buff still
            // skipping turns does not lose a turn; it only counts down its skip counter.
            var buffs = unit.StatusEffects.MyWhere(effect => effect is UnitBuff).Cast<UnitBuff>().MyToList();
            foreach (var buff in buffs)
            {
                if (buff.ShouldSkipTurnCount > 0)
                {
                    buff.ShouldSkipTurnCount--;
                    continue;
                }
                if (!buff.IsPermanent())
                    buff.TurnsLeft--;
            }
        }

		/// <summary>
		/// Shows at most one tutorial: the first human-training level whose tutorial has not been
		/// viewed yet.
		/// </summary>
		private System.Collections.IEnumerator DisplayTutorialBeforeFirstTurn()
		{
			if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 1 &&
				!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_1))
			{
				yield return TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_1_1).Coroutine;
			}
			else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 2 &&
				!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_2))
			{
				yield return TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_1_2).Coroutine;
			}
			else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 3 &&
				!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_3))
			{
				yield return TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_1_3).Coroutine;
			}
			else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 4 &&
				!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_4))
			{
				yield return TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_1_4).Coroutine;
			}
			else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 7 &&
				!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_7_ElementShard))
			{
				yield return TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_1_7_ElementShard).Coroutine;
			}
		}
    }
}
