/*
 * Pending action that jitters a set of GameObjects around their starting positions for Duration
 * seconds and then puts them back. Targets are added with AddTarget before the action runs.
 * DoThings records each target's position when it starts, then each frame moves every target to
 * its recorded position plus one random offset shared by all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class ShakeGameObject : PendingAction
    {
        public float Duration = 1.0f;
        public float ShakeAmount = 0.2f;
        public bool XZOnly;
        
        private List<GameObject> GameObjects;
        private List<Vector3> OriginalPositions;

        public ShakeGameObject()
        {
        }
        
        /// <summary>
        /// Call this before the action starts; DoThings reads the list once it runs, and starting
        /// positions are captured at that moment.
        /// </summary>
        public void AddTarget(GameObject gameObject)
        {
            if (GameObjects == null)
            {
                GameObjects = new List<GameObject>();
            }
            GameObjects.Add(gameObject);
        }


        protected override IEnumerator DoThings()
        {
            OriginalPositions = new List<Vector3>();
            foreach (GameObject target in GameObjects)
            {
                OriginalPositions.Add(target.transform.position); 
            }

            float elapsed = 0f;
            while (elapsed < Duration)
            {
                elapsed += Time.deltaTime;
                // One vector from inside the unit sphere per frame, so every target shifts by the
                // same offset, whose length is at most ShakeAmount.
                Vector3 randomVector = UnityEngine.Random.insideUnitSphere;
                for (int i = 0; i < GameObjects.Count; i ++)
                {
                    // With XZOnly the current height is kept, so vertical movement made by other
                    // code during the shake is not overwritten.
                    if (XZOnly)
                    {
                        float targetX = OriginalPositions[i].x + randomVector.x * ShakeAmount;
                        float targetZ = OriginalPositions[i].z + randomVector.z * ShakeAmount;
                        GameObjects[i].transform.position = 
                            new Vector3(targetX, GameObjects[i].transform.position.y, targetZ);
                    }
                    else
                    {
                        GameObjects[i].transform.position = OriginalPositions[i] + randomVector * ShakeAmount;
                    }
                }
                yield return null;
            }

            // Restores the recorded positions; in XZOnly mode only x and z are restored.
            for (int i = 0; i < GameObjects.Count; i ++)
            {
                if (XZOnly)
                {
                    GameObjects[i].transform.position = new Vector3(OriginalPositions[i].x, GameObjects[i].transform.position.y, OriginalPositions[i].z);
                }
                else
                {
                    GameObjects[i].transform.position = OriginalPositions[i];
                }
            }
        }
    }
}
