/*
 * Spawns a row of ice block copies along the x axis, centred on this object, then destroys the
 * generator two seconds later.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PrefabHelpers
{
    public class IceBlocksGenerator : MonoBehaviour
    {

        public GameObject IceBlockPrefab;
        public int BlockNumber;
        public float DistanceBetweenEachBlock;
        // Use this for initialization
        void Start()
        {
            if (BlockNumber % 2 == 0)
            {
                Debug.LogError("You must set odd number of blocks!");
            }
            // Integer halving centres an odd count: 5 blocks at spacing 2 start 4 units left,
            // giving offsets −4, −2, 0, 2 and 4. An even count only logs an error and still
            // spawns.
            Vector3 firstBlockPosition = transform.position -
                                         new Vector3(DistanceBetweenEachBlock*(BlockNumber/2), 0, 0);
            var rotation = IceBlockPrefab.transform.rotation;
            for (int i = 0; i < BlockNumber; i++)
            {



                Instantiate(IceBlockPrefab, firstBlockPosition + new Vector3(i * DistanceBetweenEachBlock, 0, 0), rotation);


            }

            Destroy(gameObject, 2);
        }
    }
}
