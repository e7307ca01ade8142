/*
 * Moves its GameObject each frame at a constant velocity scaled by Time.deltaTime, so the speeds
 * are per second, along its own axes when Local is set and along world axes otherwise.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
	public class MoveThis : MonoBehaviour 
	{
		
		public float SpeedX;
		public float SpeedY;
		public float SpeedZ;
		public bool Local = true;
		// Update is called once per frame
 
      public virtual void Update () 
		{
			if(Local)
			{
				transform.Translate(new Vector3(SpeedX,SpeedY,SpeedZ)*Time.deltaTime);
			}
			else
			{
				transform.Translate(new Vector3(SpeedX,SpeedY,SpeedZ)*Time.deltaTime,Space.World);
			}
		}

	}
}
