using UnityEngine;
using UnityEngine.Events;

public class TestUnityEvent : MonoBehaviour {

	public UnityEvent OnStart;

	// Use this for initialization
	void Start () {
		// Fires the listeners wired in the Inspector once, in their listed order.
		OnStart.Invoke();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
