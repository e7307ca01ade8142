/*
 * A single formation slot that holds at most one unit, parents the unit under itself and plays its
 * jump-in animation. AssignBattleUnit must run before CreateJumpInAction. CreateJumpInAction lifts
 * the unit to PreparePositionOffset and wraps the DoJumpIn coroutine in a pending action. The
 * coroutine moves the unit along an arc onto the slot, then spawns a dust effect and notifies the
 * unit.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using Assets.Scripts.Client.Common;
using Scripts.Client.Common;
using System.Collections;
using Scripts.Client.GamePlay;
using System.Collections.Generic;

namespace Scripts.Client.GamePlay.Battle.BattleFormation
{
	public class BattlePosition : MonoBehaviour
	{
		public BattleUnit TheUnit;

		/// <summary>
		/// Local offset where the unit waits before jumping; the default is one unit up from the
		/// slot.
		/// </summary>
		public Vector3 PreparePositionOffset = new Vector3 (0, 1, 0);
		

		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
		}

		/// <summary>
		/// Throws if the slot is occupied. Otherwise it snaps the unit to the slot's origin and
		/// rotation and links slot and unit both ways.
		/// </summary>
		public void AssignBattleUnit(BattleUnit unit)
		{
			if (TheUnit != null)
			{
				throw new UnityException("This position is already taken by another battle unit!");
			}
			unit.gameObject.transform.SetParent(this.gameObject.transform);
			unit.gameObject.transform.localPosition = Vector3.zero;
			unit.gameObject.transform.localRotation = Quaternion.identity;
			TheUnit = unit;
			unit.Position = this;
		}

		public PendingAction CreateJumpInAction()
		{
			if (TheUnit == null)
			{
				throw new UnityException("You should assign battle unit first!");
			}
			TheUnit.gameObject.transform.localPosition = this.PreparePositionOffset;
			return PendingAction.CreateNew(string.Format("The unit {0} is jumping in!", TheUnit.Name), DoJumpIn);
		}

		/// <summary>
		/// Polls once per frame until the tween's completion callback sets the flag, and only then
		/// spawns the effect and notifies the unit.
		/// </summary>
		IEnumerator DoJumpIn()
		{
			var jumpInComplete = false;
			var jumpInPath = this.CreateJumpInPath(TheUnit.transform.position, this.transform.position, new Vector3(0, 1, 0));
			ITweenHelper.MoveAlongPath(TheUnit.gameObject, jumpInPath, iTween.EaseType.easeInOutQuad, iTween.LoopType.none, BattleSettings.Instance.HeroCardJumpInDuration, () => { jumpInComplete = true; });
			while (jumpInComplete == false)
			{
				yield return null;
			}
			var dustFx = Scripts.Client.Common.ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/ParticleEffects/SmokePuffGround", TheUnit.gameObject);
			TheUnit.OnJumpInToBattleField();
		}

		/// <summary>
		/// Returns three points: the start, an apex above the midpoint at half the start-to-end
		/// distance, and the end. For a start at (0,0,0), an end at (4,0,0) and up (0,1,0):
		/// distance 4, height 2, midpoint (2,0,0), apex (2,2,0).
		/// </summary>
		private Vector3[] CreateJumpInPath(Vector3 unitPreparePosition, Vector3 battlePosition, Vector3 upDirection)
		{
			var result = new Vector3[3];
			var distance = Vector3.Distance(unitPreparePosition, battlePosition);
			var upHeight = distance / 2;
			var midPoint = (unitPreparePosition + battlePosition) / 2;
			var myUpVector = midPoint + upDirection * upHeight;
			result[0] = unitPreparePosition;
			result[1] = myUpVector;
			result[2] = battlePosition;
			return result;
		}
	}
}
