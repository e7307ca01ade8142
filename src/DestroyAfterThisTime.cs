using UnityEngine;

public class DestroyAfterThisTime : MonoBehaviour
{
    public float DestroyTime = 5.0f;

	// Use this for initialization
	void Start ()
	{
	    // The object is destroyed DestroyTime seconds after Start. The default is 5.
	    Destroy(gameObject, DestroyTime);
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
}
