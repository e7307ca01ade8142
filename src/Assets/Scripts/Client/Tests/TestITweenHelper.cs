/*
 * Test component: pressing A starts a coroutine that moves the object three units along x while
 * scaling it from 1 to 2 through the ITweenHelper wrappers, then waits until both tweens report
 * completion.
 */
using Assets.Scripts.Client.Common;
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Client.Tests
{
    internal class TestITweenHelper : MonoBehaviour
    {
        public float Duration = 1f;
        // Use this for initialization
        void Start()
        {

        }

        void OnComplete()
        {
            Debug.Log("Arrived!");
        }

        void OnUpdate(float value)
        {
            Debug.Log("The value is " + value);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                StartCoroutine(DoThings());
            }
        }

        public IEnumerator DoThings()
        {
            var path = new Vector3[]
            {
            gameObject.transform.position,
            gameObject.transform.position + new Vector3(3,0,0)
            };
            var arrived = false;
            var scaled = false;
            // The completion lambda flips arrived when the path tween finishes; scaled below works
            // the same way, so the loop can wait on both tweens.
            ITweenHelper.MoveAlongPath(gameObject,path,iTween.EaseType.easeInOutSine, iTween.LoopType.none, Duration,() => { arrived = true; },0);
            ITweenHelper.ValueTo(gameObject,1,2,Duration,iTween.LoopType.none,iTween.EaseType.easeInOutSine,delegate(float value)
            {
                transform.localScale = new Vector3(value,value,value);
            },() => { scaled = true; });
            // Polls once per frame; if either completion callback never fires, the coroutine never
            // ends.
            while (!arrived || !scaled)
            {
                yield return null;
            }
            
        }
    }
}
