/*
 * Holds tuning values for the gem board: burst and spawn timing, swap speed, falling gravity and
 * bounce, drag thresholds and effect durations. Initialize, which returns at once if Instance is
 * already set, instantiates the GemBoardSettings prefab from ConfigFiles, keeps it across scene
 * loads and exposes its component through the static Instance. Values stored in the prefab replace
 * the initializers shown here.
 */
using UnityEngine;

namespace Scripts.Client.Common
{
    public class GemBoardSettings : MonoBehaviour
    {
        public static GemBoardSettings Instance;

        [Tooltip("Gem explosion duration in seconds")]
        public float GemBurstDefaultDuration = 0.2f;

        [Tooltip("New generated gem appearance duration in seconds")]
        public float NewGemAppearDuration = 0.1f; //in seconds

        [Tooltip("The interval (in seconds) between gem explosions in the same cascade.")]
        public float IntervalBetweenGemBursts = 0.1f;

        /// <summary>
        /// Run back to back, the two parts of the change-element effect take 0.25 + 0.15 = 0.4
        /// seconds by default.
        /// </summary>
        public float GemChangeElementEffectFirstPartDuration = 0.25f;

        public float GemChangeElementEffectSecondPartDuration = 0.15f;

        [Tooltip("The highlight color of the dragged gem")]
        public Color DraggedGemMainColor = new Color(1.0f, 1.0f, 1.0f); //Default value

        [Tooltip("Determines how fast the gems swaps")]
        public float GemMoveSpeed = 12.0f;

        [Tooltip("Determines the gravity")]
        public float FallingDownGravity = -60.0f;

        public bool NeedBounce = true;

        [Tooltip("Determines how strong the gems will bounce after falling down. 0.1 means gems will bounce 0.1 * RowHeight")]
        public float GemBounceStrength = 0.1f;


        /// <summary>
        /// With a column width of 1 and the default of 0.5, the finger must travel more than 0.5
        /// units sideways before the gem moves; the vertical threshold works the same way against
        /// RowHeight.
        /// </summary>
        [Tooltip("If your finger moves horizontally farther than DragGemHorizontalThreshold * GemBoard.ColumnWidth then it counts as a valid drag. Then the gem starts to move.")]
        public float DragGemHorizontalThreshold = 0.5f;


        [Tooltip("If your finger moves vertically farther than DragGemVerticalThreshold * GemBoard.RowHeight then it counts as a valid drag. Then the gem starts to move.")]
        public float DragGemVerticalThreshold = 0.5f;

        [Tooltip("Only used within the Unity editor")]
        public float GemBoardGizmoDepth = 0.2f;

        [Tooltip("Controls energy charge stream animation")]
        public float EnergyChargeDuration = 0.7f;

        [Tooltip("Controls energy charge stream animation")]
        public float EnergyStreamGoUpDistance = 1f;

        [Tooltip("Controls the local position for the gem item when attached to the gem")]
        public Vector3 GemItemPositionOffset = new Vector3(0, 0.2f, 0);

        [Tooltip("Short interval between each slot that the explosion goes, in second")]
        public float ExplosionIntervalPerSlot = 0.06f;

        [Tooltip("Short delay before the precision bomb gem shoots missles, during which all affected gems are shaking.")]
        public float PrecisionBombShakeAffectedGemsDuration = 0.5f;

        /// <summary>
        /// Later calls return without creating a second settings object.
        /// </summary>
        public static void Initialize()
        {
            if (Instance != null)
            {
                return;
            }
            var gameObject = ResourceManager.InstantiatePrefab("ConfigFiles", "GemBoardSettings");
            DontDestroyOnLoad(gameObject);
            Instance = gameObject.GetComponent<GemBoardSettings>();
        }
    }
}
