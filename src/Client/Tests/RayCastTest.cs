/*
 * Drags physics objects with the mouse: a click whose ray hits a rigidbody within 100 units
 * attaches it to a kinematic spring anchor, which then follows the cursor until the button is
 * released.
 */
using System.Collections;
using UnityEngine;

namespace Client.Tests
{
	public class RayCastTest : MonoBehaviour
	{
		SpringJoint dragger;
		public float spring = 1000;
		public float damper = 20;
		public float drag = 20;
		bool colliderNull = true;
		bool rigidbodyNull = true;
		string hitObjectName = string.Empty;
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				RaycastHit hit;
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100))
				{
					// The anchor object is created on the first hit and reused for every later
					// drag.
					if (dragger == null)
					{
						var go = new GameObject("MouseDragger");
						var body = go.AddComponent<Rigidbody>();
						body.isKinematic = true;
						dragger = go.AddComponent<SpringJoint>();
					}
					dragger.transform.position = hit.point;
					dragger.spring = spring;
					dragger.damper = damper;
					dragger.connectedBody = hit.rigidbody;
					if (hit.rigidbody != null)
						StartCoroutine(DragObject());
				}
			}
		}

		IEnumerator DragObject()
		{
			var oldDrag = dragger.connectedBody.drag;
			dragger.connectedBody.drag = drag;
			// Only x and y follow the cursor, and z keeps the anchor's depth from the hit point.
			while (Input.GetMouseButton(0))
			{
				var newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				dragger.transform.position = new Vector3(newPos.x, newPos.y, dragger.transform.position.z);
				yield return null;
			}
			// On release the body gets its original drag back and an impulse opposing its velocity
			// to damp its motion, and is then detached from the anchor.
			if (dragger.connectedBody != null)
			{
				dragger.connectedBody.drag = oldDrag;
				dragger.connectedBody.AddForce(-dragger.connectedBody.velocity, ForceMode.Impulse);
				dragger.connectedBody = null;
			}
		}
		void OnGUI()
		{
			GUILayout.Label("colliderNull " + colliderNull);
			GUILayout.Label("rigidbodyNull " + rigidbodyNull);
			GUILayout.Label("hitObjectName " + hitObjectName);
		}
	}
}
