/*
 * Writes each value to a stream in BinaryWriter's binary layout through the FileIO.IFileWriter
 * interface. Every Write overload hands its value to the one BinaryWriter made in the constructor,
 * and Close ends it.
 */
using System.IO;
using System.Text;

/// <summary>
/// Binary counterpart of FileStreamWriter (BinaryWriter layout: little-endian numbers,
/// length-prefixed UTF-8 strings). Values without a binary form (object, format strings) are
/// written as their text.
/// </summary>
public class FileBinaryWriter : FileIO.IFileWriter
{
	BinaryWriter write;

	public FileBinaryWriter(Stream stream)
	{
		// UTF-8 sets how chars and strings are encoded. The writer takes over the stream, so Close
		// also closes the stream.
		write = new BinaryWriter(stream, Encoding.UTF8);
	}

	public void Write(bool value) { write.Write(value); }
	public void Write(char value) { write.Write(value); }
	/// <summary>
	/// Unlike strings, char and byte arrays get no length prefix, so a reader must already know how
	/// many to read back.
	/// </summary>
	public void Write(char[] buffer) { write.Write(buffer); }
	public void Write(byte[] buffer) { write.Write(buffer); }
	public void Write(decimal value) { write.Write(value); }
	public void Write(double value) { write.Write(value); }
	public void Write(int value) { write.Write(value); }
	public void Write(long value) { write.Write(value); }
	public void Write(object value) { write.Write(value != null ? value.ToString() : string.Empty); }
	public void Write(float value) { write.Write(value); }
	/// <summary>
	/// Null becomes an empty string because BinaryWriter.Write(string) throws on null, so a reader
	/// still finds a string here.
	/// </summary>
	public void Write(string value) { write.Write(value ?? string.Empty); }
	public void Write(uint value) { write.Write(value); }
	public void Write(ulong value) { write.Write(value); }
	/// <summary>
	/// The formatted text, built with the current culture, goes out as one length-prefixed string.
	/// </summary>
	public void Write(string format, object arg0) { write.Write(string.Format(format, arg0)); }
	public void Write(string format, object[] arg) { write.Write(string.Format(format, arg)); }
	public void Write(char[] buffer, int index, int count) { write.Write(buffer, index, count); }
	public void Write(string format, object arg0, object arg1) { write.Write(string.Format(format, arg0, arg1)); }
	public void Write(string format, object arg0, object arg1, object arg2) { write.Write(string.Format(format, arg0, arg1, arg2)); }

	public void Close()
	{
		// Clearing the field makes a second Close do nothing. Any later Write finds the field
		// null.
		if (write != null) {
			write.Close();
			write = null;
		}
	}
}
