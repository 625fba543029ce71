/*
 * Collects bytes in an in-memory stream through a binary writer, and returns everything written so
 * far as a new array.
 */
using UnityEngine;
using System;

[Serializable]
public class ByteArray {
	
	private System.IO.MemoryStream stream;
	private System.IO.BinaryWriter writer;
	
	public ByteArray() {

		stream = new System.IO.MemoryStream();
		writer = new System.IO.BinaryWriter(stream);

	}
	
	public virtual void writeByte(byte value) {
		writer.Write(value);
	}
	
	public virtual byte[] GetAllBytes() {
		
		byte[] byteArray = new byte[stream.Length];
		// Rewinds the stream so the read copies from the first byte.
		stream.Position = 0;
        stream.Read(byteArray, 0, byteArray.Length);
        
        return byteArray;

	}

}
