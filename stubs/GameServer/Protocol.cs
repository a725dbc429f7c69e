// Stands in for GuguPon's game server: reading Net's requests and writing its answers (little-endian, UTF-8 zero-terminated strings).
using System;
using System.IO;
using System.Text;

namespace GameServer;

class Reader(byte[] data)
{
	int pos;

	public int Int() => pos + 4 <= data.Length ? BitConverter.ToInt32(data, (pos += 4) - 4) : 0;

	public ulong ULong() => pos + 8 <= data.Length ? BitConverter.ToUInt64(data, (pos += 8) - 8) : 0;

	public string Str()
	{
		if (pos >= data.Length) return "";
		int end = Array.IndexOf(data, (byte)0, pos);
		if (end < 0) end = data.Length;
		string s = Encoding.UTF8.GetString(data, pos, end - pos);
		pos = end + 1;
		return s;
	}
}

class Writer
{
	readonly MemoryStream m = new();
	long start;

	public Writer Begin(byte cmd)
	{
		start = m.Length;
		m.Write([0x5B, 1, cmd, 0, 0]);
		return this;
	}

	public Writer Byte(int b)
	{
		m.WriteByte((byte)b);
		return this;
	}

	public Writer Int(int v)
	{
		m.Write(BitConverter.GetBytes(v));
		return this;
	}

	public Writer ULong(long v)
	{
		m.Write(BitConverter.GetBytes((ulong)v));
		return this;
	}

	// at most max bytes, cut at a character (Net reads an answer into 512 bytes)
	public Writer Str(string s, int max)
	{
		byte[] b = Encoding.UTF8.GetBytes(s ?? "");
		int n = Math.Min(b.Length, max);
		while (n < b.Length && (b[n] & 0xC0) == 0x80) n--;
		m.Write(b, 0, n);
		m.WriteByte(0);
		return this;
	}

	public void End()
	{
		long len = m.Length - start - 5;
		m.Position = start + 3;
		m.WriteByte((byte)len);
		m.WriteByte((byte)(len >> 8));
		m.Position = m.Length;
	}

	public byte[] ToArray() => m.ToArray();
}
