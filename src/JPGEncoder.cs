/*
 * Turns a Texture2D into a JPEG byte stream on a thread of its own. The constructor takes the
 * pixels and size and scales both quantization tables by quality, then starts Encode. Encode
 * builds the four Huffman code sets, writes the start marker and headers, turns each 8x8 block
 * into Y, Cb and Cr, and passes each channel to EncodeBlock, which transforms, quantizes and
 * entropy-codes it through WriteBits. WriteBits, WriteWord and the header writes all go to
 * byteout, and WriteBits keeps a partial byte in bytenew and bytepos, so whole-byte writes are
 * made only while that byte is empty.
 */
using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// Baseline JPEG encoder (JFIF, no chroma subsampling) with the standard quantization and Huffman
/// tables; quality 1 to 100 scales the quantization tables. It copies the texture's pixels when made
/// and encodes on a background thread: wait for isDone, then GetBytes.
/// </summary>
public class JPGEncoder {

	/// <summary>
	/// ZigZag[k] is the row-major index (row * 8 + column) of the k-th coefficient in scan order;
	/// for example, k = 2 gives 8, which is row 1, column 0. The quantization tables in the header
	/// and the AC scan both go through it, so they agree on the order.
	/// </summary>
	static readonly int[] ZigZag = {
		0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
		12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
		35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
		58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

	/// <summary>
	/// Row-major, like the coefficient layout in EncodeBlock, where entry v * 8 + u divides
	/// coefficient (v, u).
	/// </summary>
	static readonly int[] LuminanceQuantization = {
		16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55,
		14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
		18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92,
		49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

	static readonly int[] ChrominanceQuantization = {
		17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99,
		24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
		99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
		99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

	// Code counts per length (1 to 16) and the symbols in code order.
	static readonly byte[] DCLuminanceCounts = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
	/// <summary>
	/// The counts must add up to the length of their symbol array, because HuffmanCodes walks the
	/// symbols by the counts: both DC sets give 12, matching DCSymbols, and both AC sets give 162.
	/// </summary>
	static readonly byte[] DCChrominanceCounts = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
	static readonly byte[] DCSymbols = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
	static readonly byte[] ACLuminanceCounts = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
	static readonly byte[] ACLuminanceSymbols = {
		0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
		0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
		0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
		0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
		0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
		0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
		0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
		0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
		0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
		0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
		0xf9, 0xfa };
	static readonly byte[] ACChrominanceCounts = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
	static readonly byte[] ACChrominanceSymbols = {
		0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
		0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
		0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
		0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
		0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
		0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
		0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
		0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
		0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
		0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
		0xf9, 0xfa };

	// Cosine basis of the 8-point forward DCT: cosines[u * 8 + x] = C(u) / 2 * cos((2x + 1) u pi / 16).
	static readonly float[] cosines = new float[64];

	/// <summary>
	/// Written by the encoding thread and read through isDone from another thread; volatile lets
	/// the polling thread see the final write.
	/// </summary>
	private volatile bool done;
	private Color[] pixels;
	private int width;
	private int height;
	private int[] luminanceTable;
	private int[] chrominanceTable;
	private ByteArray byteout = new ByteArray();
	private int bytenew;
	/// <summary>
	/// The bit of bytenew that gets the next data bit, counting down from 7; 7 means bytenew holds
	/// no bits yet.
	/// </summary>
	private int bytepos = 7;

	/// <summary>
	/// The u = 0 row is scaled by the square root of one half. For a block where every value is 10,
	/// the row pass gives 8 * 10 * 0.3536 = 28.28 and the column pass gives 8 * 28.28 * 0.3536 =
	/// 80, so the DC coefficient is eight times the block mean.
	/// </summary>
	static JPGEncoder() {
		for (int u = 0; u < 8; u++) {
			for (int x = 0; x < 8; x++) {
				cosines[u * 8 + x] = (float)((u == 0 ? Math.Sqrt(0.5) : 1) / 2 * Math.Cos((2 * x + 1) * u * Math.PI / 16));
			}
		}
	}

	public JPGEncoder(Texture2D texture, float quality) {
		pixels = texture.GetPixels();
		width = texture.width;
		height = texture.height;
		luminanceTable = ScaleTable(LuminanceQuantization, quality);
		chrominanceTable = ScaleTable(ChrominanceQuantization, quality);
		new Thread(Encode).Start();
	}

	public bool isDone {
		get { return done; }
	}

	/// <summary>
	/// Encode fills byteout until it sets done, so call this only after isDone is true.
	/// </summary>
	public byte[] GetBytes() {
		return byteout.GetAllBytes();
	}

	/// <summary>
	/// Quality 50 keeps the standard table; lower scales it up, higher down, to no less than 1.
	/// </summary>
	static int[] ScaleTable(int[] table, float quality) {
		int q = Mathf.Clamp((int)quality, 1, 100);
		// With quality 50 the scale is 100, which leaves the table as it is. Quality 75 gives
		// scale 50, so 16 becomes (800 + 50) / 100 = 8. Quality 10 gives scale 500, so 16 becomes
		// 80. Quality 100 gives scale 0, so every entry is clamped up to 1.
		int scale = q < 50 ? 5000 / q : 200 - q * 2;
		int[] result = new int[64];
		for (int i = 0; i < 64; i++) {
			// The upper clamp matters because the header writes each entry as a single byte.
			result[i] = Mathf.Clamp((table[i] * scale + 50) / 100, 1, 255);
		}
		return result;
	}

	/// <summary>
	/// Builds canonical codes, indexed by symbol, and leaves null for symbols not in the table. For
	/// the DC luminance counts, no length-1 codes means code 0 is shifted to 0. The five length-3
	/// codes are 010 to 110, then 7 shifted gives 1110 for length 4.
	/// </summary>
	static BitString[] HuffmanCodes(byte[] counts, byte[] symbols) {
		BitString[] codes = new BitString[256];
		int code = 0;
		int k = 0;
		for (int len = 1; len <= 16; len++) {
			for (int n = 0; n < counts[len - 1]; n++) {
				codes[symbols[k++]] = new BitString { len = len, val = code++ };
			}
			code <<= 1;
		}
		return codes;
	}

	private void Encode() {
		BitString[] dcLuminance = HuffmanCodes(DCLuminanceCounts, DCSymbols);
		BitString[] acLuminance = HuffmanCodes(ACLuminanceCounts, ACLuminanceSymbols);
		BitString[] dcChrominance = HuffmanCodes(DCChrominanceCounts, DCSymbols);
		BitString[] acChrominance = HuffmanCodes(ACChrominanceCounts, ACChrominanceSymbols);

		WriteWord(0xFFD8);
		WriteHeaders();

		float[] y = new float[64], cb = new float[64], cr = new float[64];
		// Each channel keeps its own DC predictor, starting at 0. Blocks go out as Y, Cb, Cr in
		// turn, the same order as the components in the scan header.
		int dcY = 0, dcCb = 0, dcCr = 0;
		for (int top = 0; top < height; top += 8) {
			for (int left = 0; left < width; left += 8) {
				for (int i = 0; i < 64; i++) {
					// Rows are read from the top of the picture down; Unity stores them bottom-up. Edge
					// blocks repeat the last row and column.
					int px = Math.Min(left + i % 8, width - 1);
					// For example, with height 20, top 16 and i / 8 = 5, row 21 is clamped to 19,
					// and py = 0 is the stored bottom row, which is the picture's last row.
					int py = height - 1 - Math.Min(top + i / 8, height - 1);
					Color c = pixels[py * width + px];
					float r = c.r * 255, g = c.g * 255, b = c.b * 255;
					// Only Y is shifted by 128; the Cb and Cr formulas have no offset, so they are
					// already centred on zero.
					y[i] = 0.299f * r + 0.587f * g + 0.114f * b - 128;
					cb[i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
					cr[i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
				}
				dcY = EncodeBlock(y, luminanceTable, dcY, dcLuminance, acLuminance);
				dcCb = EncodeBlock(cb, chrominanceTable, dcCb, dcChrominance, acChrominance);
				dcCr = EncodeBlock(cr, chrominanceTable, dcCr, dcChrominance, acChrominance);
			}
		}
		// Fills the last byte with 1 bits.
		if (bytepos < 7) WriteBits(new BitString { len = bytepos + 1, val = (1 << (bytepos + 1)) - 1 });
		// The padding leaves the end marker on a byte boundary: with bytepos 2, five bits are used
		// and three 1 bits (value 7) complete the byte.
		WriteWord(0xFFD9);
		// Set after the end marker, so a caller that sees isDone gets the whole stream.
		done = true;
	}

	private void WriteHeaders() {
		// JFIF APP0: version 1.1, no units, 1:1 aspect, no thumbnail.
		WriteWord(0xFFE0);
		WriteWord(16);
		foreach (byte b in new byte[] { 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }) byteout.writeByte(b);

		WriteWord(0xFFDB);
		// 132 = 2 + 2 * (1 id byte + 64 entries). Each length word counts itself and its payload
		// but not the marker.
		WriteWord(132);
		byteout.writeByte(0);
		// The table bytes go out in scan order through ZigZag.
		for (int i = 0; i < 64; i++) byteout.writeByte((byte)luminanceTable[ZigZag[i]]);
		byteout.writeByte(1);
		for (int i = 0; i < 64; i++) byteout.writeByte((byte)chrominanceTable[ZigZag[i]]);

		// Baseline frame, 8-bit samples, three components at full resolution.
		WriteWord(0xFFC0);
		// 17 = 2 + 1 + 2 + 2 + 1 + 3 * 3.
		WriteWord(17);
		byteout.writeByte(8);
		WriteWord(height);
		WriteWord(width);
		byteout.writeByte(3);
		foreach (byte b in new byte[] { 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 }) byteout.writeByte(b);

		WriteWord(0xFFC4);
		// 418 = 2 + 2 * (1 + 16 + 12) + 2 * (1 + 16 + 162).
		WriteWord(418);
		WriteTable(0x00, DCLuminanceCounts, DCSymbols);
		WriteTable(0x10, ACLuminanceCounts, ACLuminanceSymbols);
		WriteTable(0x01, DCChrominanceCounts, DCSymbols);
		WriteTable(0x11, ACChrominanceCounts, ACChrominanceSymbols);

		WriteWord(0xFFDA);
		// 12 = 2 + the 10 bytes below.
		WriteWord(12);
		foreach (byte b in new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 }) byteout.writeByte(b);
	}

	private void WriteTable(byte id, byte[] counts, byte[] symbols) {
		byteout.writeByte(id);
		foreach (byte b in counts) byteout.writeByte(b);
		foreach (byte b in symbols) byteout.writeByte(b);
	}

	/// <summary>
	/// Transforms, quantizes and writes one 8x8 block; returns its DC value for the next block's
	/// difference.
	/// </summary>
	private int EncodeBlock(float[] block, int[] table, int previousDC, BitString[] dc, BitString[] ac) {
		// A separable DCT: the first pass transforms each row into rows[y * 8 + u], and the second
		// transforms each column of that into [v * 8 + u]. The C(u) / 2 factor applied in each
		// pass gives the 1/4 C(u) C(v) scaling overall.
		float[] rows = new float[64];
		int[] quantized = new int[64];
		for (int y = 0; y < 8; y++) {
			for (int u = 0; u < 8; u++) {
				float sum = 0;
				for (int x = 0; x < 8; x++) sum += cosines[u * 8 + x] * block[y * 8 + x];
				rows[y * 8 + u] = sum;
			}
		}
		for (int v = 0; v < 8; v++) {
			for (int u = 0; u < 8; u++) {
				float sum = 0;
				for (int y = 0; y < 8; y++) sum += cosines[v * 8 + y] * rows[y * 8 + u];
				// Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
				quantized[v * 8 + u] = (int)Math.Round(sum / table[v * 8 + u]);
			}
		}

		// For example, with a previous DC of 10 and a new DC of 7, diff is -3, so the code for
		// category 2 is written, then WriteValue writes -3 + 4 - 1 = 0 as two bits, 00.
		int diff = quantized[0] - previousDC;
		WriteBits(dc[Category(diff)]);
		WriteValue(diff);

		int zeros = 0;
		for (int k = 1; k < 64; k++) {
			int value = quantized[ZigZag[k]];
			if (value == 0) {
				zeros++;
				continue;
			}
			// A run of 16 zeros is written as 0xF0 only when a nonzero value follows it. For
			// example, 20 zeros and then 5 give one 0xF0, then symbol 4 * 16 + 3 = 0x43, then the
			// bits 101.
			for (; zeros >= 16; zeros -= 16) WriteBits(ac[0xF0]);
			WriteBits(ac[zeros * 16 + Category(value)]);
			WriteValue(value);
			zeros = 0;
		}
		// When the last coefficient is nonzero, zeros is 0 and no end-of-block code is written.
		if (zeros > 0) WriteBits(ac[0x00]);
		// Returns the quantized DC itself, not the difference, since the next block is coded
		// against it.
		return quantized[0];
	}

	/// <summary>
	/// The number of bits in |value|: 0 gives 0, 1 gives 1, -3 gives 2, 5 gives 3 and 255 gives 8.
	/// </summary>
	static int Category(int value) {
		int bits = 0;
		for (value = Math.Abs(value); value > 0; value >>= 1) bits++;
		return bits;
	}

	/// <summary>
	/// The value's low bits after its Huffman code; a negative value is written less one.
	/// </summary>
	private void WriteValue(int value) {
		int len = Category(value);
		// A negative value starts with a 0 bit and a positive one with a 1: -3 is written as 00
		// and 3 as 11.
		if (len > 0) WriteBits(new BitString { len = len, val = value < 0 ? value + (1 << len) - 1 : value });
	}

	/// <summary>
	/// Writes the bits most significant first; a 0xFF byte in the data is followed by 0x00.
	/// </summary>
	private void WriteBits(BitString bs) {
		for (int bit = bs.len - 1; bit >= 0; bit--) {
			if ((bs.val & (1 << bit)) != 0) bytenew |= 1 << bytepos;
			bytepos--;
			if (bytepos < 0) {
				byteout.writeByte((byte)bytenew);
				// A completed 0xFF byte is followed by 0x00 so a decoder does not read it as the
				// start of a marker. Header bytes skip this step, which is why they are written
				// only before the first data bit and after the padding.
				if (bytenew == 0xFF) byteout.writeByte(0);
				bytepos = 7;
				bytenew = 0;
			}
		}
	}

	/// <summary>
	/// Writes the low 16 bits, high byte first, straight to byteout without going through the bit
	/// buffer.
	/// </summary>
	private void WriteWord(int value) {
		byteout.writeByte((byte)(value >> 8));
		byteout.writeByte((byte)value);
	}
}
