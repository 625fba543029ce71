/*
 * Moves this object to preset transforms, chosen by number key or cycled by NextAngle;
 * currentCameraAngle counts from 1.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraPosition : MonoBehaviour {
	public Transform[] cameraPositions;
	
	public int currentCameraAngle = 1;
	
	public void Update () {
		int num = 1;
		while (num < cameraPositions.Length + 1) {
			// Key "1" selects cameraPositions[0], key "2" the next, and so on.
			if (Input.GetKeyDown(num.ToString())) {
				transform.position = cameraPositions[num - 1].position;
				transform.rotation = cameraPositions[num - 1].rotation;
				currentCameraAngle = num;
			}
			num++;
		}
	}

	public void NextAngle () {
		currentCameraAngle++;
		// Wraps back to the first position after the last.
		if (currentCameraAngle > cameraPositions.Length) {
			currentCameraAngle = 1;
		}
		transform.position = cameraPositions[currentCameraAngle - 1].position;
		transform.rotation = cameraPositions[currentCameraAngle - 1].rotation;
	}
}
