/*
 * Serializable holder for two public integers, len and val, with no behavior.
 */
using System;

[Serializable]
public class BitString {
	
	public int len;
	public int val;
}
