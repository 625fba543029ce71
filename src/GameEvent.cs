/*
 * Serializable record of one play: the inning and its half, display text, pitcher indices, score
 * arrays, run, hit and error totals for two sides, base occupancy, runner names and per-base
 * movement targets.
 */
using System;

[Serializable]
public class GameEvent {
	
	public int inning;
	public bool inningTop; // TRUE == top of the inning
	public string text;
	
	// Pitcher Info
	public int teamAPitcherIndex;
	public int teamBPitcherIndex;
	public bool substitutePitcher;
	
	public string diceRoll;
	public string split;
	public string pitches;
	
	public int[] scoreArray1;
	public int[] scoreArray2;
	
	public int r1;
	public int h1;
	public int e1;
	
	public int r2;
	public int h2;
	public int e2;
		
	public string outs;

	public bool isBold;

	// Which bases have runners
	public bool runnerOnFirstBase;
	public bool runnerOnSecondBase;
	public bool runnerOnThirdBase;
	
	public string playersName;
	public string firstBasePlayerName;
	public string secondBasePlayerName;
	public string thirdBasePlayerName;
	
	// Which bases need motion
	public int homeBaseMoveTo;
	public int firstBaseMoveTo;
	public int secondBaseMoveTo;
	public int thirdBaseMoveTo;	
	
	public int commentaryIndex;
	/// <summary>
	/// This is the only field with an explicit initializer.
	/// </summary>
	public bool homerun = false;

}
