/*
 * Wraps a caller's stream in Triple DES encryption or decryption for FileIO, rebuilding the key
 * and IV from an integer seed on every call, so a file written with one seed reads back only with
 * the same seed.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO;

public class FileCrypto : FileIO.CryptoClass
{
	/// <summary>
	/// One provider is shared by all calls, and each Encrypt or Decrypt call creates its own
	/// transform from it.
	/// </summary>
	TripleDESCryptoServiceProvider	mTDes;

	
	///------------------- public function ----------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public FileCrypto()
	{
		mTDes = new TripleDESCryptoServiceProvider();
	}

	/// <summary>
	/// インスタンス取得
	/// </summary>
	/// <returns></returns>
	public SymmetricAlgorithm GetInstance()
	{
		return mTDes;
	}

	/// <summary>
	/// 暗号化処理
	/// </summary>
	/// <param name="src"></param>
	/// <returns></returns>
	public CryptoStream Encrypt( Stream src, int seed )
	{
		// キーとIV用のデータを取得
		byte[] key = null;
		byte[] iv = null;
		if ( !getKeyData( out key, out iv, seed ) ) {
			// 取得失敗
			Debug.LogError( "Get Key Failed" );
		}

		// In write mode the final padded block goes out only when this stream is closed.
		CryptoStream	stream = new CryptoStream( src, mTDes.CreateEncryptor( key, iv ), CryptoStreamMode.Write );
		return stream;
	}

	/// <summary>
	/// 復号化処理
	/// </summary>
	/// <param name="src"></param>
	/// <returns></returns>
	public CryptoStream Decrypt( Stream src, int seed )
	{
		// キーとIV用のデータを取得
		byte[] key = null;
		byte[] iv = null;
		if ( !getKeyData( out key, out iv, seed ) ) {
			// 取得失敗
			Debug.LogError( "Get Key Failed" );
		}

		// Stream作成
		CryptoStream	stream = new CryptoStream( src, mTDes.CreateDecryptor( key, iv ), CryptoStreamMode.Read );
		return stream;
	}


	///------------------- private function ----------------------

	/// <summary>
	/// キーとIV用のデータを取得する
	/// </summary>
	/// <param name="key"></param>
	/// <param name="iv"></param>
	/// <param name="seed"></param>
	/// <returns></returns>
	private bool getKeyData( out byte[] key, out byte[] iv, int seed )
	{
		// 24 key bytes and an 8-byte IV, which is the Triple DES block size, are drawn in that
		// order from one seeded Random, so the same seed replays the same values; Next(0, 256)
		// excludes 256, giving bytes 0 to 255.
		key = new byte[ 24 ];
		iv = new byte[ 8 ];

		// ランダム生成
		System.Random	rand = new System.Random( seed );

		// キー取得
		for( int i = 0; i < key.Length; ++i ) {
			key[i] = ((byte)rand.Next( byte.MinValue, byte.MaxValue + 1 ) );
		}

		// IV取得
		for( int i = 0; i < iv.Length; ++i ) {
			iv[i] = ((byte)rand.Next( byte.MinValue, byte.MaxValue + 1 ) );
		}

		return true;
	}
}
