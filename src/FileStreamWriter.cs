/*
 * Implements FileIO's writer interface over a StreamWriter, so values are written as text rather
 * than binary; Write(12) writes the characters 1 and 2, not four bytes.
 */
using System.IO;

public class FileStreamWriter : FileIO.IFileWriter
{
    StreamWriter        write;

    public FileStreamWriter( Stream stream  )
    {
        // This constructor encodes as UTF-8 without a byte order mark.
        write = new StreamWriter( stream );
    }
    /**
	 * 次のデータを書式指定なしでテキスト ストリームに書き込みます。 
	 */
    public void Write(bool value) { write.Write(value); }
    public void Write(char value) { write.Write(value); }
    public void Write(char[] buffer) { write.Write(buffer); }
    /// <summary>
    /// Pending text is flushed first so the raw bytes land after it on the base stream, which keeps
    /// text and bytes in call order.
    /// </summary>
    public void Write(byte[] buffer) { write.Flush(); write.BaseStream.Write(buffer, 0, buffer.Length); }
    public void Write(decimal value) { write.Write(value); }
    public void Write(double value) { write.Write(value); }
    public void Write(int value) { write.Write(value); }
    public void Write(long value) { write.Write(value); }
    public void Write(object value) { write.Write(value); }
    public void Write(float value) { write.Write(value); }
    public void Write(string value) { write.Write(value); }
    public void Write(uint value) { write.Write(value); }
    public void Write(ulong value) { write.Write(value); }
	public void Write(string format, object arg0) { write.Write(format, arg0); }
	public void Write(string format, object[] arg) { write.Write(format, arg); }
	public void Write(char[] buffer, int index, int count) { write.Write( buffer, index, count ); }
	public void Write(string format, object arg0, object arg1) { write.Write( format, arg0, arg1 ); }
	public void Write(string format, object arg0, object arg1, object arg2) { write.Write( format, arg0, arg1, arg2 ); }
    /// <summary>
    /// Closing the StreamWriter flushes it and closes the stream it wraps, such as the crypto
    /// stream in FileIO.Write.
    /// </summary>
    public void Close() { write.Close(); }
}
