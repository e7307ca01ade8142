/*
 * After a three-second delay, runs one WaitForSecondsAction through PendingAction set to five
 * seconds, logging before and after it. TestAction yields the action's Coroutine, so "After wait
 * action 1" is logged only once that coroutine ends. OnAction1Finished is handed to CreateNew
 * along with the action.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using System.Collections;
using UnityEngine;

public class TestPendingActions : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        this.StartCoroutine(this.TestAction());
    }

    private IEnumerator TestAction()
    {
        yield return new WaitForSeconds(3f);
        Debug.Log("Before wait action 1");

        var action1 = PendingAction.CreateNew<WaitForSecondsAction>("Action1", this.OnAction1Finished);
        // Seconds is assigned on the returned action before TestAction yields its Coroutine.
        action1.Seconds = 5f;
        yield return action1.Coroutine;

        Debug.Log("After wait action 1");
    }

    private IEnumerator MainAction()
    {
        yield return new WaitForSeconds(3f);
    }

    private void OnMainActionFinished(PendingAction action)
    {
        Debug.LogWarning("Main Action Finished!");
    }

    private IEnumerator Action1()
    {
        yield return new WaitForSeconds(10f);
    }

    private void OnAction1Finished(PendingAction action)
    {
        Debug.LogWarning("Action 1 Finished!");
    }

    private void OnAction2Finished(PendingAction action)
    {
        Debug.LogWarning("Action 2 Finished!");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
