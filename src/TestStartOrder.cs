using UnityEngine;

public class TestStartOrder : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// AddComponent runs Awake at once but defers Start, so the values set below are already in
		// place by then.
		TestStartOrder2 script = gameObject.AddComponent<TestStartOrder2>();
		script.Property1 = 5;
		script.Property2 = "not default";
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
