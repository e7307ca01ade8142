/*
 * Breaks a card apart: on Start each part gets a random impulse and torque, then every frame all
 * parts fade together over FadeoutTime seconds, and the object destroys itself once alpha reaches
 * zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestHeroCardDeath : MonoBehaviour
{
    public List<Rigidbody> Parts = new List<Rigidbody>();
    public float MaxForce;
    public float FadeoutTime;
    private float _totalTime;
	// Use this for initialization
	void Start () {
	    foreach (var rigidbody in Parts)
	    {
	        rigidbody.AddForce(GenerateRandomForce(), ForceMode.Impulse);
	        rigidbody.AddTorque(GenerateRandomForce(), ForceMode.Impulse);
	    }
	}

    private Vector3 GenerateRandomForce()
    {
        // Lerp maps a random value from 0 to 1 onto -1 to 1, so each component lies within plus or
        // minus MaxForce.
        var x = Mathf.Lerp(-1, 1, UnityEngine.Random.value) * MaxForce;
        var y = Mathf.Lerp(-1, 1, UnityEngine.Random.value) * MaxForce;
        var z = Mathf.Lerp(-1, 1, UnityEngine.Random.value) * MaxForce;
        return new Vector3(x, y, z);
    }

	// Update is called once per frame
    void Update()
    {
        _totalTime += Time.deltaTime;
        // Clamped at 1 so alpha stops at 0; for example, FadeoutTime 2 after 0.5 seconds gives
        // alpha 0.75.
        var percentage = Mathf.Min(1, _totalTime/FadeoutTime);
        var alpha = 1 - percentage;
        foreach (var rb in Parts)
        {
            var color = rb.GetComponent<MeshRenderer>().material.color;
            rb.GetComponent<MeshRenderer>().material.color = new Color(color.r, color.g, color.b, alpha);
        }
        if (Math.Abs(alpha) <= float.Epsilon)
        {
            Destroy(gameObject);
        }
	}
}
