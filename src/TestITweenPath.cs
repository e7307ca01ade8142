/*
 * Moves this object endlessly along the iTweenPath named Path1, taking Duration seconds per lap.
 * It eases in cubically and turns to face along the path.
 */
using UnityEngine;
using System.Collections;

public class TestITweenPath : MonoBehaviour
{
    public float Duration = 1f;

	void Start ()
	    {
	        Vector3[] path = iTweenPath.GetPath("Path1");

	        Hashtable ht = new Hashtable();
	        ht.Add("path", path);
	        ht.Add("easetype", iTween.EaseType.easeInCubic);
	        ht.Add("looptype", iTween.LoopType.loop);
	        ht.Add("time", Duration);
	        ht.Add("orienttopath", true);

	        iTween.MoveTo(gameObject, ht);
    }
}
