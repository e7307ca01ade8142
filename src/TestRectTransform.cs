using UnityEngine;

/// <summary>
/// Spawns the Text prefab under this object and places it at Position, to check anchored placement.
/// </summary>
public class TestRectTransform : MonoBehaviour {
	public Vector2 Position;

	// Use this for initialization
	void Start () 
	{
		GameObject textObject = (GameObject) Instantiate(Resources.Load("Tests/Prefabs/Text"));
		// Passing false keeps the prefab's local layout, so anchoredPosition is measured inside
		// this parent.
		textObject.transform.SetParent(this.transform, false);

		RectTransform rt = textObject.GetComponent<RectTransform>();

		rt.anchoredPosition = this.Position;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
