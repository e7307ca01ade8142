using UnityEngine;

/// <summary>
/// Spawns the Text prefab under this object and places it at Position, to check anchored placement.
/// </summary>
public class TestRectTransform : MonoBehaviour {
	public Vector2 Position;

	// Use this for initialization
	void Start () 
	{
		GameObject o = (GameObject) Instantiate(Resources.Load("Tests/Prefabs/Text"));
		// Passing false keeps the prefab's local layout, so anchoredPosition is measured inside
		// this parent.
		o.transform.SetParent(this.transform, false);

		RectTransform rt = o.GetComponent<RectTransform>();

		rt.anchoredPosition = this.Position;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
