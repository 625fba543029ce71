/*
 * Pairs a line of box-score text with its style name.
 */
using System;
using UnityEngine;

[Serializable]
public class BoxScoreLine {
	public string text;
	public string style;

	public BoxScoreLine (string t, string s) {
		text = t;
		style = s;
	}
}
