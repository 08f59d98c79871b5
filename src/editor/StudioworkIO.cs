using UnityEngine;
using System;
using System.Text;

// Reads the Swfex binaries (label/mesh/anim/cluster) kept as TextAssets under Resources.
// Layout: little-endian int32 and float32, bool as one byte, string as int32 byte count + UTF-8 bytes.
// StudioworkIO and LordarioIO are one reader under two names: converting one into the other keeps the same cursor.
public abstract class BinaryIO
{
	public class Blob
	{
		public byte[] bytes = new byte[0];
		public int position = 0;
	}

	protected Blob blob;

	protected BinaryIO(Blob _blob)
	{
		blob = _blob != null ? _blob : new Blob();
	}

	public bool ReadBinary(string path)
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (!asset)
		{
			return false;
		}
		blob.bytes = asset.bytes != null ? asset.bytes : new byte[0];
		blob.position = 0;
		return true;
	}

	public bool EOF()
	{
		return blob.position >= blob.bytes.Length;
	}

	protected int Remaining()
	{
		return Math.Max(0, blob.bytes.Length - blob.position);
	}

	public int ReadInt()
	{
		if (Remaining() < 4)
		{
			blob.position = blob.bytes.Length;
			return 0;
		}
		byte[] b = blob.bytes;
		int p = blob.position;
		blob.position += 4;
		return b[p] | (b[p + 1] << 8) | (b[p + 2] << 16) | (b[p + 3] << 24);
	}

	public float ReadFloat()
	{
		int bits = ReadInt();
		return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
	}

	public bool ReadBool()
	{
		if (EOF())
		{
			return false;
		}
		return blob.bytes[blob.position++] != 0;
	}

	public string ReadString()
	{
		int length = ReadInt();
		if (length <= 0)
		{
			return string.Empty;
		}
		length = Math.Min(length, Remaining());
		string text = Encoding.UTF8.GetString(blob.bytes, blob.position, length);
		blob.position += length;
		return text;
	}

	public float[] ReadArrayFloat(int count)
	{
		float[] array = new float[Math.Max(0, count)];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = ReadFloat();
		}
		return array;
	}

	// Consumes the 4 bytes only when they match.
	public bool IsEqualByteCode(int b0, int b1, int b2, int b3)
	{
		if (Remaining() < 4)
		{
			return false;
		}
		byte[] b = blob.bytes;
		int p = blob.position;
		if (b[p] != b0 || b[p + 1] != b1 || b[p + 2] != b2 || b[p + 3] != b3)
		{
			return false;
		}
		blob.position += 4;
		return true;
	}

	// Nothing is written here, so there is nothing to flush.
	public void WriteClose()
	{
	}
}

public class StudioworkIO : BinaryIO
{
	public StudioworkIO() : base(null) { }

	public StudioworkIO(Blob _blob) : base(_blob) { }

	public static implicit operator LordarioIO(StudioworkIO io)
	{
		return io == null ? null : new LordarioIO(io.blob);
	}
}
