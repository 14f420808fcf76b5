/*
 * Static file helpers for a Unity app: typed, optionally encrypted reads and writes, plus
 * existence checks, delete, move, listing and directory operations. WriteFile and ReadFile
 * validate the path, pack their arguments into an object array and run Write or Read either inline
 * or on a new thread. Those workers open a FileStream, wrap it in the shared crypto stream when
 * the seed is non-negative, build a T through its Stream constructor and pass it to the caller's
 * callback. Failures go to faild and to errorMsg, and end runs after every attempt that got past
 * validation.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
 

static public class FileIO
{
	/// <summary>
	/// Shared by every read and write, including those running on background threads.
	/// </summary>
	private static CryptoClass	mCrypto = new FileCrypto();

	/// <summary>
	/// ファイルを書き込む
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="writer">Writer.</param>
	/// <param name="faild">Faild.</param>
	/// <param name="end">End.</param>
	public static void WriteFile<T>( string path, int seed, Action<IFileWriter> writer
								, Action<string> faild, Action end, bool isAsync ) where T : IFileWriter
	{
		// ファイルパスのエラーチェック
		if ( CheckFilePathErrorOverLength( path ) )
		{
			// エラー
			if ( faild != null ) {
				// A rejected path returns here without running end; only faild hears about it.
				faild( "FilePathIsOverLength" );
			}
			return;
		}

		// Thread's parameterized start passes a single object, so the arguments are packed into
		// one array; Write unpacks them by the same positions, so the order here and there must
		// match.
		object[] args = new object[]{ path, seed, writer, faild, end };
		if ( isAsync ) {
			// On the async path faild, writer and end all run on this new thread rather than
			// Unity's main thread, and WriteFile returns before the file is written.
			Thread	thread = new Thread( Write<T> );
			thread.Start( args );
		}
		else {
			Write<T>( args );
		}
	}

	/// <summary>
	/// 書き込み
	/// </summary>
	/// <param name="path"></param>
	/// <param name="writer"></param>
	/// <param name="end"></param>
	private static void Write<T>( object args ) where T : IFileWriter
	{
		object[] argAry = (object[])args;
		string path = (string)argAry[0];
		int seed = (int)argAry[1];
		Action<IFileWriter> writer = ( Action<IFileWriter>)argAry[2];
		Action<string> faild = (Action<string>)argAry[3];
		Action end = (Action)argAry[4];

		// 書き込み前に書き込みフォルダーの存在チェック
		string wDir = Path.GetDirectoryName( path );
		// GetDirectoryName gives an empty string or null for a bare file name or a root, and in
		// that case no folder is created.
		if ( !string.IsNullOrEmpty( wDir ) && !Directory.Exists( wDir ) ) {
			Directory.CreateDirectory( wDir );
		}


		Stream			srcStream = null;
		Stream			stream = null;
		IFileWriter		wStream = null;
		try
		{
			// FileMode.Create truncates an existing file, and FileShare.None keeps other openers
			// out until the finally block closes it.
			stream = new FileStream( path, FileMode.Create, FileAccess.Write, FileShare.None
				, 8, true);

			// seed is an int, so this holds for 0 and above, while a negative seed writes plain
			// bytes; srcStream is kept so that the file stream is closed too.
			if ( -1.0f < seed )
			{
				// 暗号化
				srcStream = stream;
				stream = mCrypto.Encrypt( srcStream, seed );
			}

			if ( writer != null ) {
				// T needs a public constructor taking a single Stream; if there is none, info is
				// null and the resulting exception goes to faild like any other write error.
				ConstructorInfo info = typeof( T ).GetConstructor( 
										new Type[]{ typeof( Stream ) } ) ;

				// When encrypting, the writer wraps the crypto stream, so everything written
				// through it is encrypted.
				wStream = (T)info.Invoke( new object[]{ stream } );
				writer( wStream );
			}
		}
		catch( Exception e )
		{
			
			if ( faild != null ) {
				faild( e.Message );
			}
			errorMsg( "Write", path, e );
		}
		finally
		{
			// Streams are closed outermost first: the writer flushes its text into the crypto
			// stream, whose close writes the final block before the file stream itself closes.
			if ( wStream != null ) {
				wStream.Close();
			}
			if ( stream != null ){
				stream.Close();
			}
			if ( srcStream != null ) {
				srcStream.Close();
			}
			// end runs after success and failure alike, and after faild when there was an error.
			if ( end != null ) {
				end();
			}
		}
	}

	/// <summary>
	/// Works like WriteFile, but validation also requires the file to exist, and faild receives the
	/// error id from CheckFilePathError.
	/// </summary>
	public static void ReadFile<T>( string path, int seed, Action<IFileReader> reader, Action<string> faild, Action end, bool isAsync ) where T : IFileReader
	{
		// ファイルパスのエラーチェック.
		string errText = CheckFilePathError( path, "ReadFile" );
		if( !string.IsNullOrEmpty( errText ) ){
			if ( faild != null ) {
				faild( errText );
			}
			return;
		}

		object[] args = new object[]{ path, seed, reader, faild, end };
		if ( isAsync ) {
			Thread thread = new Thread( Read<T> );
			thread.Start( args );
		}
		else {
			Read<T>( args );
		}
	}

	private static void Read<T>( object args ) where T : IFileReader
	{
		object[] argAry = (object[])args;
		string path = (string)argAry[0];
		int seed = (int)argAry[1];
		Action<IFileReader> reader = (Action<IFileReader>)argAry[2];
		Action<string> faild = (Action<string>)argAry[3];
		Action end = (Action)argAry[4];

		Stream 			srcStream = null;
		Stream			stream = null;
		IFileReader 	rStream = null;
		try
		{
			stream = new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.Read
			 				, 8, true);

			// The seed must match the one used when writing, since the key and IV are derived from
			// it; a negative seed reads the file as plain bytes.
			if ( -1.0f < seed )
			{
				// 復号化
				srcStream = stream;
				stream = mCrypto.Decrypt( srcStream, seed );
			}

			if ( reader != null ) {
				ConstructorInfo info = typeof( T ).GetConstructor( 
										new Type[]{ typeof( Stream ) } ) ;

				// The callback reads from this object, and the finally block closes it, so the
				// callback must not keep it.
				rStream = (T)info.Invoke( new object[]{ stream } );
				reader( rStream );
			}
		}
		catch( Exception e ) {
			if ( faild != null ) {
				faild( e.Message );
			}
			errorMsg( "Read", path, e );
		}
		finally {
			if ( rStream != null ) {
				rStream.Close();
			}
			if ( stream != null ) {
				stream.Close();
			}
			if ( srcStream != null ) {
				srcStream.Close();
			}
			if ( end != null ) {
				end();
			}
		}
	}

	/// <summary>
	/// ファイルパスの長さをチェックする
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	private static bool CheckFilePathErrorOverLength( string path )
	{
		// The test is strictly greater: a 256-character path passes and a 257-character path
		// fails.
		if ( 256 < path.Length ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 不正なファイルパスが存在するか
	/// </summary>
	/// <returns>ファイルパネルがエラーかのエラーId</returns>
	/// <param name="path">チェックしたいファイルパス</param>
	/// <param name="comment">デバック用コメント</param>
	private static string CheckFilePathError ( string path ,string comment ){
		// Checking stops at the first failure, so an over-long path never reaches File.Exists; an
		// empty return means the path is usable.
		List<string>	errorMsgAry = new List<string>();
		string errorId = string.Empty;
		if( CheckFilePathErrorOverLength( path ) ){
			errorMsgAry.Add( "path.Length > 256" );
			// ファイルパスが長すぎる
			errorId = "FilePathIsOverLength";
		}else if ( !File.Exists( path ) ) {
			errorMsgAry.Add( "File not Exists[" + path + "]" );
			// ファイルが見つからない
			errorId = "FileNotFound";
		}
		
		if ( 0 < errorMsgAry.Count ) {
			errorMsg( "CheckFilePathError", path, null, errorMsgAry.ToArray() );
		}

		return errorId;
	}

	/// <summary>
	/// ファイルを削除する
	/// </summary>
	/// <param name="path">Path.</param>
	public static bool DeleteFile( string path )
	{
		// Unlike CheckFilePathError, both checks run here, so both messages can appear in one log
		// entry.
		List<string>	errorMsgAry = new List<string>();
		if ( 256 < path.Length ) {
			errorMsgAry.Add( "path.Length > 256" );
		}
		if ( !File.Exists( path ) ) {
			errorMsgAry.Add( "File not Exists[" + path + "]" );
		}

		if ( 0 < errorMsgAry.Count ) {
			errorMsg( "DeleteFile", path, null, errorMsgAry.ToArray() );
			return false;
		}

		// Deletion errors are logged and returned as false rather than thrown.
		try {
			File.Delete( path );
		}
		catch( Exception e ) {
			errorMsg( "DeleteFile", path, e );
			return false;
		}

		return true;
	}

	/// <summary>
	/// ファイルを移動する
	/// </summary>
	/// <param name="src">Source.</param>
	/// <param name="dst">Dst.</param>
	public static void MoveFile( string src, string dst )
	{
		// A missing source is only logged: nothing is thrown and dst is left alone.
		if ( !IsFileExists( src ) ) {
			errorMsg( "MoveFile", src, null, new[]{ "File Not Found." } );
			return ;
		}

		// An existing destination is removed first because File.Move throws when dst already
		// exists; File.Move's own exceptions still reach the caller.
		if ( IsFileExists( dst ) ) {
			DeleteFile( dst );
		}

		File.Move( src, dst );
	}

	/// <summary>
	/// ファイルが存在するか
	/// </summary>
	/// <param name="fullPath">Full path.</param>
	public static bool IsFileExists( string fullPath )
	{
		return File.Exists( fullPath );
	}


	/// <summary>
	/// ディレクトリ内に存在するの一覧を受け取る
	/// </summary>
	/// <param name="folder">Folder.</param>
	/// <param name="searchPattern">Search pattern.</param>
	/// <param name="files">Files.</param>
	public static void GetAllFiles( string folder, string searchPattern, ref  System.Collections.ArrayList  files, bool isSubFolderCheck = false )
	{
		// Results are appended to the caller's list without clearing it; with isSubFolderCheck,
		// each folder's files come before those of its subfolders, which are visited depth first.
		string[]	ret = Directory.GetFiles( folder, searchPattern );
		files.AddRange( ret );

		if ( !isSubFolderCheck ) {
			return;
		}

		string[]	folders = Directory.GetDirectories( folder );
		foreach( string f in folders ) {
			GetAllFiles( f, searchPattern, ref files, isSubFolderCheck );
		}
	}

	/// <summary>
	/// ディレクトリが存在するか
	/// </summary>
	/// <param name="folder">Folder.</param>
	public static bool IsDirectoryExists( string folder )
	{
		return Directory.Exists( folder );
	}

	/// <summary>
	/// ディレクトリを作成する
	/// </summary>
	/// <param name="folder">Folder.</param>
	public static void CreateDirectory( string folder )
	{
		if ( !IsDirectoryExists( folder ) ) { 
			Directory.CreateDirectory( folder );
		}
	}


	/// <summary>
	/// ディレクトリを削除する
	/// </summary>
	/// <param name="path">Path.</param>
	public static bool DeleteDirectory( string path )
	{
		List<string>	errorMsgAry = new List<string>();
		if ( 256 < path.Length ) {
			errorMsgAry.Add( "path.Length > 256" );
		}
		if ( !Directory.Exists( path ) ) {
			errorMsgAry.Add( "Directory not Exists[" + path + "]" );
		}

		if ( 0 < errorMsgAry.Count ) {
			errorMsg( "DeleteDirectory", path, null, errorMsgAry.ToArray() );
			return false;
		}

		try {
			// Passing true deletes all files and subfolders along with the folder.
			Directory.Delete( path, true );
		}
		catch( Exception e ) {
			errorMsg( "DeleteDirectory", path, e );
			return false;
		}

		return true;
	}

	/// <summary>
	/// エラー表示
	/// </summary>
	/// <param name="func"></param>
	/// <param name="path"></param>
	/// <param name="e"></param>
	private static void errorMsg( string func, string path, Exception e, string[] args = null )
	{
		// Builds one log entry from the function and path, then the exception message and each
		// extra line, each on its own line, e.g. FileIO::DeleteFile(path=a.txt) followed by File
		// not Exists[a.txt].
		string msgText = string.Format( "FileIO::{0}(path={1})", func, path );
		if ( e != null ) {
			msgText += "\n" + e.Message;
		}
		if ( args != null ) {
			foreach( string arg in args ) {
				msgText += "\n" + arg;
			}
		}

		Debug.LogError( msgText );
	}

	/// <summary>
	/// 暗号化インターフェイス
	/// </summary>
	public interface CryptoClass
	{
		/// <summary>
		/// 暗号化処理
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		CryptoStream Encrypt( Stream src, int seed );

		/// <summary>
		/// 復号化処理
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		CryptoStream Decrypt( Stream src, int seed );

		/// <summary>
		/// インスタンス取得
		/// </summary>
		/// <returns></returns>
		SymmetricAlgorithm GetInstance();
	}

	/// <summary>
	/// Reader用インターフェイス
	/// </summary>
	public interface IFileReader
	{
		/// <summary>
		/// Implementations used with ReadFile need a public constructor taking one Stream, which
		/// Read&lt;T&gt; finds by reflection.
		/// </summary>
		bool		ReadBoolean();   
		byte		ReadByte();		 
		byte[]		ReadBytes( int count );
		byte[]		ReadBytes();	 
		char		ReadChar();	
		char[]		ReadChars( int count );
		decimal 	ReadDecimal(); 	
		double		ReadDouble();
		short		ReadInt16();	
		int			ReadInt32();		
		long		ReadInt64();		 
		sbyte		ReadSByte();		  
		float		ReadSingle();		 
		string		ReadString();		 
		ushort		ReadUInt16();		  
		uint		ReadUInt32();		 
		ulong		ReadUInt64();		
		string		ReadToEnd();
		void		Close();
		long		GetSize();
	}
	
	/// <summary>
	/// Writer用インターフェイス
	/// </summary>
	public interface IFileWriter
	{
		/// <summary>
		/// Implementations used with WriteFile need a public constructor taking one Stream, which
		/// Write&lt;T&gt; finds by reflection.
		/// </summary>
		void	Write(bool value); 			  
		void	Write(char value);			  
		void	Write(char[] buffer);		  
		void	Write(byte[] buffer);		 
		void	Write(decimal value);		  
		void	Write(double value);		  
		void	Write(int value);			 
		void	Write(long value);			 
		void	Write(object value);		  
		void	Write(float value);			  
		void	Write(string value);		 
		void	Write(uint value);			  
		void	Write(ulong value);			  
		void	Write(string format, object arg0);						  
		void	Write(string format, object[] arg);						 
		void	Write(char[] buffer, int index, int count);				 
		void	Write(string format, object arg0, object arg1);			 
		void	Write(string format, object arg0, object arg1, object arg2);
		void	Close();
	}
	/// <summary>
	/// Text file reader used by ResourcesManager (Json, Txt). ReadLineAsync reads the whole file and
	/// hands a reader over its text to the callback before returning, so a caller that polls a flag
	/// set in the callback never waits. The path may come URI-escaped (ResourcesManager escapes it).
	/// A missing or unreadable file gives an empty text.
	/// </summary>
	public class FileReader
	{
		private string mPath;
		private System.Text.Encoding mEncoding;

		public FileReader( string path, System.Text.Encoding encoding )
		{
			mPath = path;
			mEncoding = encoding != null ? encoding : System.Text.Encoding.UTF8;
		}

		public void ReadLineAsync( Action<IFileReader> done )
		{
			string path = mPath;
			if ( !File.Exists( path ) ) {
				// The raw path is tried first, and only when it is missing is the URI-escaped form
				// decoded, e.g. %20 becomes a space.
				path = Uri.UnescapeDataString( path );
			}
			string text = string.Empty;
			try {
				text = File.ReadAllText( path, mEncoding );
			}
			catch( Exception e ) {
				errorMsg( "FileReader", path, e );
			}
			if ( done != null ) {
				// The text is re-encoded as UTF-8 because FileStreamReader always decodes UTF-8,
				// so mEncoding only governs how the file on disk is decoded; the reader is not
				// closed here, so done owns it.
				done( new FileStreamReader( new MemoryStream( System.Text.Encoding.UTF8.GetBytes( text ) ) ) );
			}
		}
	}
}
