/*
 * Cycles the target material's _Color through grey levels, from black up to white every two
 * seconds, then wrapping back to black.
 */
using UnityEngine;

namespace Scripts.Client.Tests
{
	public class TestCustomShader : MonoBehaviour {
		public MeshRenderer TargetRenderer;
		public float c;
		void Start () {
		
		}

		
		void Update () {
		    c += Time.deltaTime*0.5f;
		    c %= 1;
		    TargetRenderer.material.SetColor("_Color", new Color(c,c,c));
		}
	}
}
