/*
 * Text reader over a stream that decodes UTF-8 and returns all remaining content at once through
 * ReadToEnd; FileIO.FileReader hands one to its callback over in-memory text.
 */
using System;
using System.IO;
using System.Text;

public class FileStreamReader : FileIO.IFileReader
{
    StreamReader        reader;

	public FileStreamReader( Stream stream )
    {
        // This StreamReader overload also honours a byte order mark at the start of the stream,
        // which overrides UTF-8.
        reader = new StreamReader( stream, Encoding.UTF8 );
    }

    public bool ReadBoolean()
    {
        return false;
    }

    public byte ReadByte()
    {
        return 0;
    }

    public byte[] ReadBytes(int count)
    {
        return null;
    }

    public byte[] ReadBytes()
    {
        return ReadBytes( 0 );
    }

    public char ReadChar()
    {
        return '0';
    }

    public char[] ReadChars(int count)
    {
        return null;
    }

    public decimal ReadDecimal()
    {
        return new Decimal(0);
    }

    public double ReadDouble()
    {
        return (double)0.0f;
    }

    public short ReadInt16()
    {
        return 0;
    }

    public int ReadInt32()
    {
        return 0;
    }

    public long ReadInt64()
    {
        return (long)0;
    }

    public sbyte ReadSByte()
    {
        return 0;
    }

    public float ReadSingle()
    {
        return 0;
    }

    public string ReadString()
    {
        return string.Empty;
    }

    public ushort ReadUInt16()
    {
        return 0;
    }

    public uint ReadUInt32()
    {
        return 0;
    }

    public ulong ReadUInt64()
    {
        return 0;
    }

    public string ReadToEnd()
    {
        // Consumes everything left in the stream, so a second call returns an empty string.
        return reader.ReadToEnd();
    }

    public void Close()
    {
        // reader is nulled after closing, so a second Close, for example from both a callback and
        // Read<T>'s finally block, does nothing.
        if ( reader != null ) {
            reader.Close();
            reader = null;
        }
    }
	
	public long GetSize()
	{
		return 0;
	}
}
