/*
 * Sets the Animator bool "Walk" to true when the left mouse button is pressed and to false when it
 * is released.
 */
using UnityEngine;

namespace Scripts.Client.Tests
{
	public class TestAnimatorController : MonoBehaviour {
		public Animator animator;

		void Start () {
		
		}

		
		void Update () {
		    if (Input.GetMouseButtonDown(0))
		    {
		        animator.SetBool("Walk",true);
		    }

		    if (Input.GetMouseButtonUp(0))
		    {
                animator.SetBool("Walk", false);
            }
		}
	}
}
