/*
 * Holds waypoints and a delay; Player.MoveTo waits this delay, then steps through the positions.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerMovement {
	
	public Vector3[] positions;
	public float delay;
	
	public PlayerMovement(Vector3[] p, float d) {
		positions = p;
		delay = d;
	}
}
