/*
 * Holds one commentary entry: play details plus style names for its text and subheading.
 */
using System;
using UnityEngine;

[Serializable]
public class CommentaryText {
	public string inning;
	public string batter;
	public string diceRoll;
	public string text;
	public string runners;
	public string style;
	public string subheadingStyle;

	public CommentaryText (string i, string b, string d, string t, string r, string s, string sh) {
		inning = i;
		batter = b;
		diceRoll = d;
		text = t;
		runners = r;
		style = s;
		subheadingStyle = sh;
	}

	/// <summary>
	/// Builds a text-only entry; the play fields are set to empty strings rather than null.
	/// </summary>
	public CommentaryText (string t, string s, string sh) {
		text = t;
		style = s;
		subheadingStyle = sh;
		inning = String.Empty;
		batter = String.Empty;
		diceRoll = String.Empty;
		runners = String.Empty;
	}

	/// <summary>
	/// Default entry has empty text and the CommentaryT style.
	/// </summary>
	public CommentaryText () {
		text = String.Empty;
		style = "CommentaryT";
		inning = String.Empty;
		batter = String.Empty;
		diceRoll = String.Empty;
		runners = String.Empty;
		subheadingStyle = String.Empty;
	}
}
