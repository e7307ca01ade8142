/*
 * Defines the argument objects that passive abilities receive, a projectile that moves along an
 * iTween path and fires an event on arrival, and the abstract PassiveAbility base.
 * PassiveAbility.Use is the entry point. Subclasses implement UserInternal, which reports whether
 * the ability fired and which serializable arguments describe that firing. In online mode only the
 * local player's unit runs that logic. When it fires, the arguments are packed into a byte buffer
 * and sent through the current OnlineBattleUnitTurn with the unit id and ability index, while
 * units controlled elsewhere return an empty action here.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Common.Assets.Scripts.Common;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    public class OnHeroBurstingGemArgs
    {
        public global::Scripts.Client.GamePlay.Gem Gem;

        public OnHeroBurstingGemArgs(global::Scripts.Client.GamePlay.Gem gem)
        {
            Gem = gem;
        }
    }
    /// <summary>
    /// Network form of a gem burst; Serialize and Deserialize must keep the same field order of
    /// element, energy and item flag.
    /// </summary>
    public class OnRemoteHeroBurstingGemArgs : IBinarySerializable
    {
        public GlobalCommon.GemElement Element;
        public int Energy;
        public bool HasItem;
        public OnRemoteHeroBurstingGemArgs() { }
        public void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)Element);
            // Energy is sent as a single byte and Deserialize widens it back to int, so only
            // values from 0 to 255 arrive unchanged.
            writer.Write((byte)Energy);
            writer.Write(HasItem);
        }

        public void Deserialize(BinaryReader reader)
        {
            Element = (GlobalCommon.GemElement)reader.ReadByte();
            Energy = reader.ReadByte();
            HasItem = reader.ReadBoolean();
        }
    }
    public class OnDoingAttackArgs
    {
        public global::Scripts.Client.GamePlay.Battle.BattleUnit Target;
        public float InitialDamage;
        public GlobalCommon.GemElement Element;
        public bool IsMeleeAttack;
        public OnDoingAttackArgs(global::Scripts.Client.GamePlay.Battle.BattleUnit target, float initialDamage, GlobalCommon.GemElement element, bool isMeleeAttack)
        {
            Target = target;
            InitialDamage = initialDamage;
            Element = element;
            IsMeleeAttack = isMeleeAttack;
        }
    }
    
    /// <summary>
    /// Used when a trigger carries no data; both methods write and read nothing, so the receiver
    /// has only the unit id and ability index.
    /// </summary>
    public class OnlinePassiveAbilityTriggeredEmptyArgs : IBinarySerializable
    {
        public OnlinePassiveAbilityTriggeredEmptyArgs() {}
        public void Serialize(BinaryWriter writer) { }
        public void Deserialize(BinaryReader reader) { }
    }
    /// <summary>
    /// Health values use the same 0-to-1 scale that TriggeredBuff gets by dividing its
    /// whole-percent threshold by 100; the two fields are written and read in the same order.
    /// </summary>
    public class OnHpDownToPercentageArgs : IBinarySerializable
    {
        public float OriginalHpPercentage;
        public float CurrentHpPercentage;

        public OnHpDownToPercentageArgs(float originalHpPercentage, float currentHpPercentage)
        {
            OriginalHpPercentage = originalHpPercentage;
            CurrentHpPercentage = currentHpPercentage;
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(OriginalHpPercentage);
            writer.Write(CurrentHpPercentage);
        }

        public void Deserialize(BinaryReader reader)
        {
            OriginalHpPercentage = reader.ReadSingle();
            CurrentHpPercentage = reader.ReadSingle();
        }
    }
    public class EnhancedNormalAbilityArgs
    {
        public global::Scripts.Client.GamePlay.Battle.BattleUnit Target;
        public float InitialHealthChange;

        public EnhancedNormalAbilityArgs(global::Scripts.Client.GamePlay.Battle.BattleUnit target, float initialHealthChange)
        {
            Target = target;
            InitialHealthChange = initialHealthChange;
        }
    }
    public class DealtDamageArgs
    {
        public float FinalDamage;
        public global::Scripts.Client.GamePlay.Battle.BattleUnit Attacker;
        public bool IsMeleeAttack;

        public DealtDamageArgs(global::Scripts.Client.GamePlay.Battle.BattleUnit attacker, float finalDamage, bool isMeleeAttack)
        {
            Attacker = attacker;
            FinalDamage = finalDamage;
            IsMeleeAttack = isMeleeAttack;
        }
    }
    /// <summary>
    /// Moves a GameObject with iTween from From to To, or along Path when Path has points. On
    /// arrival it raises OnArrived, spawns HitEffect and destroys itself after DestroyAfterArrive
    /// seconds.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public Vector3 From;
        public Vector3 To;

        public Vector3[] Path;
        
        public iTween.EaseType EaseType;

        public float Duration;
        public float Speed;

        public Transform HitEffect;
        public Vector3 HitEffectOffset;

        public float DestroyAfterArrive = 1;

        public event Action OnArrived;

        private void Start()
        {
            var args = new Hashtable();

            // A null or empty Path means a straight move from From; otherwise the object is placed
            // on Path[0] before it follows the path.
            if( Path == null || Path.Length == 0 )
            {
                transform.position = From;
                args.Add( "position", To );
            }
            else
            {
                transform.position = Path[ 0 ];
                args.Add( "path", Path );
            }
            args.Add( "easetype", EaseType );
            args.Add( "looptype", iTween.LoopType.none );

            // iTween calls this method by name on the GameObject when the move ends, so renaming
            // OnProjectileArrived stops arrival handling.
            args.Add( "oncomplete", "OnProjectileArrived" );
            // A nonzero Duration fixes the flight time; Speed is used only when Duration is 0, so
            // the flight time then grows with distance.
            if( Duration != 0 )
            {
                args.Add( "time", Duration );
            }
            else
            {
                args.Add( "speed", Speed );
            }

            args.Add( "orienttopath", true );

            iTween.MoveTo( gameObject, args );
        }

        protected virtual void OnProjectileArrived()
        {
            if( OnArrived != null )
            {
                OnArrived();
            }

            if( HitEffect != null && HitEffect.gameObject != null )
            {
                GameObject hitEffectGO = Instantiate( HitEffect.gameObject );
                hitEffectGO.transform.position = transform.position + HitEffectOffset;
            }

            // Destruction waits DestroyAfterArrive seconds, 1 by default, rather than happening at
            // once.
            Destroy( gameObject, DestroyAfterArrive );
        }
    }

    public abstract class PassiveAbility : HeroAbility
    {
        public enum AbilityTriggerType
        {
            DontNeedToTrigger,
            OnDoingAttack,
            OnAllyHeroBurstingGem,

            OnGotHit,
            OnKillEnemy,
            BeforeBattleStarts,
            HpDownToPercentage,
            BeforeTurnStartsAndHpBelowPercentage,
            OnTeammateDie,
            OnBurstingGem,
        }

        /// <summary>
        /// Each subclass chooses its trigger; TriggeredBuff returns its configured BuffTriggerType.
        /// </summary>
        public abstract AbilityTriggerType TriggerType { get; }
        
        /// <summary>
        /// Implementations report through triggered whether the ability fired, and must give a
        /// non-null onlineArgs whenever triggered is true, because Use serializes it then.
        /// </summary>
        protected abstract PendingAction UserInternal(object args, out bool triggered, out IBinarySerializable onlineArgs);

        /// <summary>
        /// The default does nothing; TriggeredBuff overrides it to apply its buff for a unit that
        /// is not local.
        /// </summary>
        public virtual void RemoteUnitUsed(BinaryReader reader) { }

        public override PendingAction Use(object args)
        {
            IBinarySerializable onlineArgs;
            bool triggered;
            // Offline, the logic runs directly and the trigger result is not shared.
            if (!GamePlayContext.Instance.IsOnlineMode)
            {
                return UserInternal(args, out triggered, out onlineArgs);
            }
            else if (Unit.IsLocalPlayer)
            {
                var pendingAction = UserInternal(args, out triggered, out onlineArgs);

                if (triggered)
                {
                    // The args are written into a memory stream whose buffer becomes the network
                    // payload.
                    var writer = new BinaryWriter(new MemoryStream());
                    onlineArgs.Serialize(writer);
                    var buffer = ((MemoryStream)writer.BaseStream).GetBuffer();

                    writer.Close();
                    (GamePlayContext.Instance.TurnManager.CurrentTurn as OnlineBattleUnitTurn).CallCmdRemoteUnitPassiveAbilityTriggered(Unit.Id, Unit.GetAbilityIndex(this), buffer);
                }
                return pendingAction;
            }
            else
            {
                // A unit controlled by another client does not evaluate its passive here, so its
                // chance rolls are not repeated locally.
                return PendingAction.CreateEmpty(null);
            }
        }
    }
}
