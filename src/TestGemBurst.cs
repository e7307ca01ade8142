using UnityEngine;

public class TestGemBurst : MonoBehaviour {
    public GameObject GemBurstEffect;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	    if (Input.GetMouseButtonDown(0))
	    {
	        Instantiate(GemBurstEffect);
	    }
	}
}
