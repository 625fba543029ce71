/*
 * A text string paired with a style name; both start null.
 */
using System;
using UnityEngine;

[Serializable]
public class DisplayText {
	public string text;
	public string style;

	public DisplayText () {}
}
