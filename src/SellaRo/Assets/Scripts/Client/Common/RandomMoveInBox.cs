/*
 * Makes its object wander around its starting local position. Each frame the velocity gets a
 * random nudge, is clamped to SpeedLimit, and is turned back on any axis that has left the box of
 * half-size BoxSize. With a positive Duration, the component restores the start position and
 * removes itself once that time has passed, and ResetTime restarts the count.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
	public class RandomMoveInBox : MonoBehaviour 
	{
		
		float _xSpeed;
		float _ySpeed;
		float _zSpeed;
		public Vector3 SpeedLimit;
		public Vector3 BoxSize;
		Vector3 _initialLocalPosition;
		public float Duration;
		float _time;
		// Use this for initialization
      public virtual void Start ()
		{
			_initialLocalPosition = transform.localPosition;
			// The speed fields start at 0, so this gives a random start velocity between -limit
			// and +limit on each axis.
			_xSpeed += Random.Range(-1f,1f)*SpeedLimit.x;
			_ySpeed += Random.Range(-1f,1f)*SpeedLimit.y;
			_zSpeed += Random.Range(-1f,1f)*SpeedLimit.z;
		}

      public void ResetTime()
		{
         _time = 0;
		}

		// Update is called once per frame
      public virtual void Update () 
		{
         _time += Time.deltaTime;
			// A Duration of zero or less never expires. Destroy(this) removes only this component,
			// and the position is restored first so the object ends where it began.
			if(Duration>0f && _time>=Duration)
			{
				transform.localPosition = _initialLocalPosition;
				Destroy(this);
				return;
			}
			_xSpeed += Random.Range(-1f,1f)*SpeedLimit.x;
			_ySpeed += Random.Range(-1f,1f)*SpeedLimit.y;
			_zSpeed += Random.Range(-1f,1f)*SpeedLimit.z;
         
			// Abs lets a negative SpeedLimit component act as the same limit as its positive
			// value.
			_xSpeed = Mathf.Clamp(_xSpeed , -Mathf.Abs(SpeedLimit.x), Mathf.Abs(SpeedLimit.x));
			_ySpeed = Mathf.Clamp(_ySpeed , -Mathf.Abs(SpeedLimit.y), Mathf.Abs(SpeedLimit.y));
			_zSpeed = Mathf.Clamp(_zSpeed , -Mathf.Abs(SpeedLimit.z), Mathf.Abs(SpeedLimit.z));
			
			transform.Translate(new Vector3(_xSpeed,_ySpeed,_zSpeed)*Time.deltaTime);
						
			// The turn happens after the move, so the object can pass the edge by one frame's step
			// before heading back; with BoxSize.x of 1 it stays roughly within start.x - 1 to
			// start.x + 1.
			if(transform.localPosition.x>_initialLocalPosition.x+BoxSize.x)
				_xSpeed = -Mathf.Abs(_xSpeed);
			if(transform.localPosition.x<_initialLocalPosition.x-BoxSize.x)
				_xSpeed = Mathf.Abs(_xSpeed);
			if(transform.localPosition.y>_initialLocalPosition.y+BoxSize.y)
				_ySpeed = -Mathf.Abs(_ySpeed);
			if(transform.localPosition.y<_initialLocalPosition.y-BoxSize.y)
				_ySpeed = Mathf.Abs(_ySpeed);
			if(transform.localPosition.z>_initialLocalPosition.z+BoxSize.z)
				_zSpeed = -Mathf.Abs(_zSpeed);
			if(transform.localPosition.z<_initialLocalPosition.z-BoxSize.z)
				_zSpeed = Mathf.Abs(_zSpeed);
		}
		
		
      void OnDisable () 
		{
		}
	}
}
