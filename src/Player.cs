using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Player : MonoBehaviour {

	float moveSpeed;
	float moveDelay;
	
	public bool onHomePlate;
	public Player[] otherPlayers;
	
	public Player() {
		moveSpeed = 6;

	}
	
	public virtual void Update() {
        // Cast a ray straight down.
        // If it hits a game object...
        // ...check the tag of the game object.
        // HomePlate = player in the in the box.
        // HomeStretch = player coming around the bases.
		if (gameObject.active) {
			RaycastHit hit = new RaycastHit();
			// Reset every frame, so the flag holds only while the ray finds the plate.
			onHomePlate = false;
			if (Physics.Raycast (transform.position, -Vector3.up, out hit, 100)) {
				if (hit.collider.CompareTag("HomePlate")) {
					onHomePlate = true;
				} else if (hit.collider.CompareTag("HomeStretch")) {
					// Run loop to hide other players names
					// Inefficient to check in runtime but whatever
					for (int i = 0; i < this.otherPlayers.Length; i++) this.otherPlayers[i].HideName();
				}
			}        
   		}
	}
	
	public virtual void HideName() {
		// Only a player standing on home plate loses its name.
		if (this.onHomePlate && gameObject.active) {
			gameObject.name = "";
		}
	}
	
	public virtual IEnumerator MoveTo(PlayerMovement playerMovement) {
		// A shorter delay gives a faster lerp, e.g. delay 0.5 gives speed 10. A zero delay makes
		// this infinite.
		this.moveSpeed = 5 / playerMovement.delay;
		this.moveDelay = playerMovement.delay;
		
		yield return new WaitForSeconds(this.moveDelay);
		
		float t1 = Time.time;
		int index = 0;
		do {
			// Covers a fraction of the remaining distance each frame, so motion eases into each
			// point.
			transform.position = Vector3.Lerp(transform.position, playerMovement.positions[index], Time.deltaTime * this.moveSpeed);
			yield return null;
			// Steps to the next point after 80% of the delay (0.8 s for delay 1). It stays on the
			// last point, and the loop runs until the coroutine is stopped.
			if (Time.time - t1 > this.moveDelay * 0.8f) {
				if (index < playerMovement.positions.Length - 1) {
					t1 = Time.time;
					index+=1;
				}
			}
		} while (true);
	}
}
