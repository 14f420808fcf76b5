/*
 * Helpers for display strings. GetText is an extension on string keys that looks a key up through
 * Global.GetText and falls back to a default when the result is null or empty. RemoveBBCode strips
 * NGUI-style formatting tags and keeps the text inside them.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;


public static class UtilText
{
	/// <summary>
	/// IgnoreCase lets "[B]" and "[FF0000]" match as well as lower case.
	/// </summary>
	const RegexOptions OPTIONS = RegexOptions.IgnoreCase;


	/// <summary>
	/// テキストマスタから値を取得し、存在しなかった場合は空文字を返す
	/// </summary>
	/// <param name="key">Key.</param>
	public static string GetText( this string key )
	{
		return GetText(key,string.Empty);
	}

	/// <summary>
	/// テキストマスタから値を取得し、存在しなかった場合はダミーの文字列を返す
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="dummyText">Dummy text.</param>
	public static string GetText( this string key,string dummyText )
	{


		string ret = Global.GetText ( key );

		if ( ! string.IsNullOrEmpty ( ret ) ) {
			return ret;
		}

		return dummyText;
	}


	/// <summary>
	/// BBコードを削除する
	/// </summary>
	/// <param name="self">Self.</param>
	public static string RemoveBBCode(string self)
	{
		// The lazy (.*?) pairs each opening tag with the nearest closing one. Without
		// RegexOptions.Singleline, "." does not cross line breaks, so a pair split over two lines
		// is left alone.
		self = Regex.Replace ( self, @"\[b\](.*?)\[\/b\]", "$1", OPTIONS );
		self = Regex.Replace ( self, @"\[i\](.*?)\[\/i\]", "$1", OPTIONS );
		self = Regex.Replace ( self, @"\[u\](.*?)\[\/u\]", "$1", OPTIONS );
		self = Regex.Replace ( self, @"\[s\](.*?)\[\/s\]", "$1", OPTIONS );
		self = Regex.Replace ( self, @"\[sub\](.*?)\[\/sub\]", "$1", OPTIONS );
		self = Regex.Replace ( self, @"\[sup\](.*?)\[\/sup\]", "$1", OPTIONS );

		self = Regex.Replace ( self, @"\[url=.*?\](.*?)\[\/url\]", "$1", OPTIONS );
		// The color pair goes first, so "[ff0000]Red[-] text" becomes "Red text". The next pattern
		// then removes any color opener that has no "[-]".
		self = Regex.Replace ( self, @"\[[0-9a-f]{6}\](.*?)\[\-\]", "$1", OPTIONS );
		self = Regex.Replace ( self, @"\[[0-9a-f]{6}\](.*?)", "$1", OPTIONS );
		
		return self;
	}
}
