/*
 * Runs three eight-second waits one after another through PendingAction at startup and shows the
 * name of the current one in an on-screen label. DoThingsPendingAction sets _name, wraps DoWait in
 * a new PendingAction, and yields that action's Coroutine, so each step starts only after the
 * previous wait ends. DoThingsCoroutine runs the same sequence with plain StartCoroutine calls.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

public class TestPausePendingAction : MonoBehaviour
{
    private PendingAction _theAction;

    private string _name = string.Empty;

    // Use this for initialization
    void Start()
    {
        PendingAction.CreateNew("Do Things", DoThingsPendingAction);
    }

    void Update()
    {
    }

    void OnGUI()
    {
        GUILayout.Label("Current running is " + _name);
    }

    private IEnumerator DoThingsPendingAction()
    {
        this._name = "Coro 1";
        this._theAction = PendingAction.CreateNewWithGenericArg<float>("Coro 1", DoWait, null, 8f);

        yield return this._theAction.Coroutine;

        this._name = "Coro 2";
        this._theAction = PendingAction.CreateNewWithGenericArg<float>("Coro 2", DoWait, null, 8f);

        yield return this._theAction.Coroutine;

        this._name = "Coro 3";
        this._theAction = PendingAction.CreateNewWithGenericArg<float>("Coro 3", DoWait, null, 8f);

        yield return this._theAction.Coroutine;

        // Cleared at the end, so the label shows only its prefix once all three waits have
        // finished.
        this._name = string.Empty;
    }

    private IEnumerator DoThingsCoroutine()
    {
        this._name = "Coro 1";

        yield return StartCoroutine(DoWait(8f));

        this._name = "Coro 2";

        yield return StartCoroutine(DoWait(8f));

        this._name = "Coro 3";

        yield return StartCoroutine(DoWait(8f));

        this._name = string.Empty;
    }

    private IEnumerator DoWait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }
}
