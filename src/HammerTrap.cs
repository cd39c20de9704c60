/*
 * Spins the hammer about its local x axis at 420 degrees per second while Main.TimeLeft equals -1;
 * on striking an enemy's non-trigger collider it calls GotHit(4), plays the smash sound if that
 * returns true, and scales the unit's velocity after two physics steps.
 */
using System;
using UnityEngine;

public class HammerTrap : MonoBehaviour {
	AudioSource SmashSound;
	
	int Speed = 420;
	
	// Use this for initialization
	void Start () {
		SmashSound = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Main.TimeLeft == -1) transform.Rotate(Vector3.right * Time.deltaTime * Speed);
	}
	
	void OnCollisionEnter(Collision theCollision){
		if (theCollision.collider.isTrigger || theCollision.collider.transform.root.tag != "Enemy") return;

		Unit Script = theCollision.collider.transform.root.GetComponent<Unit>();
		if (Script && Script.GotHit(4)) SmashSound.Play();
		// Units whose name contains "yclop" get a factor of 2, all others 6.
		if (Script) Script.MultiplyVelocityWithDelay(Script.name.Contains("yclop") ? 2 : 6, Time.fixedDeltaTime*2);
	}
}
