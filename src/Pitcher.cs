/*
 * Shows or hides its game object and all of its children, returning early if it is already in that
 * state.
 */
using UnityEngine;
using System;

[Serializable]
public class Pitcher : MonoBehaviour {

	public virtual void Show() {
		if (gameObject.active) return;
		gameObject.SetActiveRecursively(true);
	}
	
	public virtual void Hide() {
		if (!gameObject.active) return;
		gameObject.SetActiveRecursively(false);
	}
}
