using UnityEngine;

public class TestStartOrder2 : MonoBehaviour {

	public int Property1;
	public string Property2 = "default";

	// Use this for initialization
	void Start () 
	{
		// Prints 5 and "not default" when added by TestStartOrder, because its Start runs after
		// those assignments.
		Debug.LogWarning("Property1 = " + Property1);
		Debug.LogWarning("Property2 = " + Property2);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
