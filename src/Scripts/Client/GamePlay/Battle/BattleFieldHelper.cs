/*
 * Builds arrays of world-space points for battle movement: a two-point straight rise, plus
 * three-point start/middle/end paths for melee attacks, the melee return, ranged attacks and
 * energy charges. Each three-point path puts its middle point partway along the line between the
 * ends and lifts it upward, so the middle point is the top of an arch. Ratios and offsets come
 * from BattleSettings.Instance, and the ranged and energy paths add random spread.
 */
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;

namespace Scripts.Client.GamePlay.Battle
{
    public class BattleFieldHelper
    {
        private static readonly Vector3 GoUpDirection = new Vector3(0, 1, 0);

        /// <summary>
        /// The rise distance scales with the object's x local scale, so a unit at scale 2 with
        /// ratio 0.5 rises 1 world unit straight up.
        /// </summary>
        public static Vector3[] CreateGoUpPath(GameObject gameObject, float upDistanceRatio)
        {
            var gameObjectScale = gameObject.transform.localScale.x;
            var upDistance = gameObjectScale * upDistanceRatio;

            return new[]
            {
                gameObject.transform.position,
                gameObject.transform.position + upDistance * GoUpDirection
            };
        }

        public static Vector3[] CreateMeleeAttackPath(
            Vector3 fromWorldPosition,
            Vector3 toWorldPosition,
            float goUpRatio,
            bool isTargetOnTopOfScreen)
        {
            // The offset is picked by which screen half the target is on, so the attacker stops
            // beside the target and not at its centre; the return path applies the same offset, so
            // both legs meet at the same point.
            var targetOffset = isTargetOnTopOfScreen
                ? BattleSettings.Instance.MeleeAttackOnTargetOffsetTopScreen
                : BattleSettings.Instance.MeleeAttackOnTargetOffsetBottomScreen;
            var result = new Vector3[3];
            var toAdjustedPosition = toWorldPosition + targetOffset;
            var distance = Vector3.Distance(fromWorldPosition, toAdjustedPosition);
            var upDistance = distance * goUpRatio;

            result[0] = fromWorldPosition;
            // Example: from (0,0,0) to an adjusted target at (10,0,0), with up-point ratio 0.5 and
            // goUpRatio 0.2, the distance is 10, the lift is 2 and the middle point is (5,2,0).
            result[1] = (1 - BattleSettings.Instance.MeleeAttackUpPointDistanceRatio) * fromWorldPosition
                        + BattleSettings.Instance.MeleeAttackUpPointDistanceRatio * toAdjustedPosition
                        + upDistance * GoUpDirection;
            result[2] = toAdjustedPosition;

            return result;
        }

        public static Vector3[] CreateMeleeAttackReturnPath(
            Vector3 originalPosition,
            Vector3 toWorldPosition,
            bool isTargetOnTopOfScreen)
        {
            var targetOffset = isTargetOnTopOfScreen
                ? BattleSettings.Instance.MeleeAttackOnTargetOffsetTopScreen
                : BattleSettings.Instance.MeleeAttackOnTargetOffsetBottomScreen;
            var result = new Vector3[3];
            var toAdjustedPosition = toWorldPosition + targetOffset;

            var distance = Vector3.Distance(toAdjustedPosition, originalPosition);
            // The lift is a fixed eighth of the distance, not a parameter, so ends 10 units apart
            // give a lift of 1.25; the endpoints are the attack path's endpoints in reverse order.
            var upDistance = distance / 8.0f;
            
            result[0] = toAdjustedPosition;
            result[1] = (1 - BattleSettings.Instance.MeleeAttackUpPointDistanceRatio) * toAdjustedPosition
                        + BattleSettings.Instance.MeleeAttackUpPointDistanceRatio * originalPosition
                        + upDistance * GoUpDirection;
            result[2] = originalPosition;

            return result;
        }

        public static Vector3[] CreateRangeAttackPath(
            GameObject me,
            GameObject target,
            float goUpRatio,
            float radius)
        {
            if (radius < 0)
            {
                throw new UnityException("radius must be larger than or equal to 0");
            }

            var result = new Vector3[3];
            var fromWorldPosition = me.transform.position;
            var toWorldPosition = target.transform.position;

            var distance = Vector3.Distance(fromWorldPosition, toWorldPosition);
            var upDistance = distance * goUpRatio;

            // insideUnitSphere is a random point within the unit sphere, so the middle point moves
            // by up to distance times the configured magnitude in any direction, and repeated
            // shots curve differently.
            var offset = distance
                         * BattleSettings.Instance.RangeAttackPathRandomMagnitude
                         * UnityEngine.Random.insideUnitSphere;
            
            result[0] = fromWorldPosition;
            result[1] = (1 - BattleSettings.Instance.RangeAttackUpPointDistanceRatio) * fromWorldPosition
                        + BattleSettings.Instance.RangeAttackUpPointDistanceRatio * toWorldPosition
                        + upDistance * GoUpDirection
                        + offset;
            result[2] = toWorldPosition;
            // A positive radius spreads the landing point over a square on the x/z plane between
            // -radius and radius, and leaves its height unchanged.
            if (radius > 0)
            {
                var offsetInRadius =
                    new Vector3(global::Common.Assets.Scripts.Common.Random.NextFloat(-radius, radius), 0,
                        global::Common.Assets.Scripts.Common.Random.NextFloat(-radius, radius));
                result[2] += offsetInRadius;
            }
            return result;
        }

        public static Vector3[] CreateEnergyChargePath(
            GameObject gem, 
            GameObject target, 
            float goUpDistance,
            float radius)
        {
            var result = new Vector3[3];
            var fromWorldPosition = gem.transform.position;
            var toWorldPosition = target.transform.position;
            // The top of the arch sits three quarters of the way toward the target and
            // goUpDistance above the higher of the two ends, so a lower target still gets an arch;
            // a radius of zero or below leaves the endpoint exact.
            var middleWorldPos = Vector3.Lerp(fromWorldPosition, toWorldPosition, 0.75f);
            result[0] = fromWorldPosition;
            result[1] = new Vector3(middleWorldPos.x, Mathf.Max(fromWorldPosition.y, toWorldPosition.y) + goUpDistance, middleWorldPos.z);
            result[2] = toWorldPosition;
            if (radius > 0)
            {
                var offsetInRadius =
                    new Vector3(global::Common.Assets.Scripts.Common.Random.NextFloat(-radius, radius), 0,
                        global::Common.Assets.Scripts.Common.Random.NextFloat(-radius, radius));
                result[2] += offsetInRadius;
            }

            return result;
        }
    }
}
