/*
 * Test of chained movement: each left click builds three RigidbodyMoveTo actions that move the
 * object back along z by GoUpDistance, then to the target's position, then back to where it
 * started, each at its own speed.
 */
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

public class TestAttackMotions : MonoBehaviour
{
    public Rigidbody theObject;
    public Rigidbody Target;

    public float GoUpDistance = 0f;
    public float GoUpSpeed = 2f;
    public float AttackSpeed = 6f;
    public float MoveBackSpeed = 3f;

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetMouseButtonDown(0))
	    {
            var from = theObject.transform.position;
            var to = from + new Vector3(0, 0, -GoUpDistance);
	        var moveAction = PendingAction.CreateNew<RigidbodyMoveTo>("Test Move 1");
	        moveAction.TheObject = theObject;
	        moveAction.To = to;
	        moveAction.Velocity = GoUpSpeed;
            var attackAction = PendingAction.CreateNew<RigidbodyMoveTo>("Test Move 2");
            attackAction.TheObject = theObject;
            // The target position is read once, at the click, and is not updated while the moves
            // run.
            attackAction.To = Target.transform.position; 
            attackAction.Velocity = AttackSpeed;
	        attackAction.WaitFor(moveAction);

            var moveBackAction = PendingAction.CreateNew<RigidbodyMoveTo>("Test Move 3");
            moveBackAction.TheObject = theObject;
            // from is the position at the click, so the last move returns the object there.
            moveBackAction.To = from;
            moveBackAction.Velocity = MoveBackSpeed;
            moveBackAction.WaitFor(attackAction);
	    }
	}
}
