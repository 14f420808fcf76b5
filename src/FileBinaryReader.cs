using System;
using System.IO;
using System.Text;

/// <summary>
/// Binary counterpart of FileStreamReader: reads the values FileBinaryWriter wrote, in the same
/// order (strings length-prefixed, UTF-8). FileIO builds it on the (possibly decrypting) stream.
/// </summary>
public class FileBinaryReader : FileIO.IFileReader
{
	BinaryReader reader;

	public FileBinaryReader(Stream stream)
	{
		reader = new BinaryReader(stream, Encoding.UTF8);
	}

	public bool ReadBoolean() { return reader.ReadBoolean(); }
	public byte ReadByte() { return reader.ReadByte(); }
	public byte[] ReadBytes(int count) { return reader.ReadBytes(count); }
	public char ReadChar() { return reader.ReadChar(); }
	public char[] ReadChars(int count) { return reader.ReadChars(count); }
	public decimal ReadDecimal() { return reader.ReadDecimal(); }
	public double ReadDouble() { return reader.ReadDouble(); }
	public short ReadInt16() { return reader.ReadInt16(); }
	public int ReadInt32() { return reader.ReadInt32(); }
	public long ReadInt64() { return reader.ReadInt64(); }
	public sbyte ReadSByte() { return reader.ReadSByte(); }
	public float ReadSingle() { return reader.ReadSingle(); }
	public string ReadString() { return reader.ReadString(); }
	public ushort ReadUInt16() { return reader.ReadUInt16(); }
	public uint ReadUInt32() { return reader.ReadUInt32(); }
	public ulong ReadUInt64() { return reader.ReadUInt64(); }

	/// <summary>Everything left in the stream.</summary>
	public byte[] ReadBytes()
	{
		using (MemoryStream rest = new MemoryStream()) {
			reader.BaseStream.CopyTo(rest);
			return rest.ToArray();
		}
	}

	/// <summary>Everything left in the stream, as UTF-8 text.</summary>
	public string ReadToEnd()
	{
		byte[] bytes = ReadBytes();
		return Encoding.UTF8.GetString(bytes);
	}

	public void Close()
	{
		if (reader != null) {
			reader.Close();
			reader = null;
		}
	}

	/// <summary>Length of the stream, or -1 when it cannot tell (e.g. while decrypting).</summary>
	public long GetSize()
	{
		try {
			return reader.BaseStream.Length;
		}
		catch (NotSupportedException) {
			return -1;
		}
	}
}
