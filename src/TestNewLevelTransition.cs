using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;


/// <summary>
/// On each left mouse press, starts a level transition that shows "LoadingScene" and then loads
/// "GamePlay".
/// </summary>
public class TestNewLevelTransition : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetMouseButtonDown(0))
	    {
	        // The names are set right after creation, so the action must not read them until a
	        // later frame. Each click starts a new transition.
	        var action = PendingAction.CreateNew<LevelTransition>("Level Transition");
	        action.LoadingSceneName = "LoadingScene";
	        action.LevelName = "GamePlay";
	    }
	}
}
