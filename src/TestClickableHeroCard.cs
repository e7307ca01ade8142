using UnityEngine;

public class TestClickableHeroCard : MonoBehaviour {

    /// <summary>
    /// Public so a UI event can call it. It only writes a log line.
    /// </summary>
    public void Clicked()
    {
        Debug.Log("Button is clicked!");
    }
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
