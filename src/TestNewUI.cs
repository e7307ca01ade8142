/*
 * Builds a small uGUI scene from prefabs at startup: a canvas, an event system, a panel, two
 * buttons and a text label, each loaded through ResourceManager and instantiated. The panel is
 * parented to the canvas, and the buttons and label to the panel. Clicking a button writes its
 * name into the label through OnButtonClicked, which uses the text field assigned in Start.
 */
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// TestNewUI
/// Test instantiate prefabs from code
/// </summary>
public class TestNewUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    

	    GameObject root = (GameObject)Object.Instantiate(ResourceManager.LoadAsset<Object>("assets/resources", "Prefabs/NewUI/Canvas"));
        GameObject evtSys = (GameObject)Object.Instantiate(ResourceManager.LoadAsset<Object>("assets/resources", "Prefabs/NewUI/EventSystem"));
        GameObject panel = (GameObject)Object.Instantiate(ResourceManager.LoadAsset<Object>("assets/resources", "Prefabs/NewUI/Panel"));
        GameObject btn1 = (GameObject)Object.Instantiate(ResourceManager.LoadAsset<Object>("assets/resources", "Prefabs/NewUI/Button"));
        GameObject btn2 = (GameObject)Object.Instantiate(ResourceManager.LoadAsset<Object>("assets/resources", "Prefabs/NewUI/Button"));
	    text = (GameObject)Object.Instantiate(ResourceManager.LoadAsset<Object>("assets/resources", "Prefabs/NewUI/Text"));

	    root.name = "Canvas";
	    evtSys.name = "EventSystem";
	    panel.name = "Panel1";
	    btn1.name = "Button1";
        btn2.name = "Button2";
	    text.name = "text1";

	    // Zero offsetMin and offsetMax put the panel's edges exactly on its anchors.
	    var panelRt = panel.GetComponent<RectTransform>();
	    panelRt.parent = root.transform;
	    panelRt.offsetMin = new Vector2(0,0);
        panelRt.offsetMax = new Vector2(0, 0);

	    var btn1Rt = btn1.GetComponent<RectTransform>();
	    btn1Rt.parent = panelRt;
	    // Local positions stack the controls 40 units apart: Button1 at y 0, Button2 at 40 and the
	    // label at 80.
	    btn1Rt.localPosition = new Vector2(0, 0);

        var btn2Rt = btn2.GetComponent<RectTransform>();
        btn2Rt.parent = panelRt;
        btn2Rt.localPosition = new Vector2(0, 40);

	    var textRt = text.GetComponent<RectTransform>();
	    textRt.parent = panelRt;
	    textRt.localPosition = new Vector2(0, 80);
	    text.GetComponent<Text>().text = "Great";

        // Each listener reads the button's name at click time, so the names set above are what the
        // label shows, for example "Button1 is clicked!".
        btn1.GetComponent<Button>().onClick.AddListener(() =>
	    {
	        OnButtonClicked(btn1.name);
	    });

        btn2.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClicked(btn2.name);
        });
	}

	private GameObject text;

    private void OnButtonClicked(string name)
    {
        text.GetComponent<Text>().text = name + " is clicked!";

    }

	// Update is called once per frame
	void Update () {
	    
	}
}
