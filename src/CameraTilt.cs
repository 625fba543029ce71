/*
 * Rotates this object's first child to follow the mouse pointer.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraTilt : MonoBehaviour {
	private Transform camTransform;

	public float xRange = 5f;

	public float yRange = 2f;

	public void Awake () {
		camTransform = transform.GetChild(0);
	}

	public void Update () {
		// At the top-right corner this gives pitch -yRange and yaw xRange degrees.
		camTransform.localEulerAngles = new Vector3(-(Input.mousePosition.y / Screen.height) * yRange, Input.mousePosition.x / Screen.width * xRange, 0f);
	}
}
