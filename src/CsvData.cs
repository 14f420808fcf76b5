/*
 * Parses CSV text into a jagged array of rows of cells and serves them through bounds-checked
 * indexers that return null instead of throwing. Create walks the text one character at a time,
 * toggling a quoted state at each quote character so separators and newlines inside quotes stay in
 * the cell; the quote characters themselves are dropped. For example, a,"b,c" gives the cells a
 * and b,c. When Create returns false, earlier parsed cells are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CsvData
{
	public CsvData ()
	{
		mCells = null;
	}

	public CsvData (string csvTxt, char comma = ',', char quat = '"') : this ()
	{
		Create (csvTxt, comma, quat);
	}

	public bool Create (string csvTxt, char comma = ',', char quat = '"')
	{
		List<List<string>> list = new List<List<string>> ();
		List<string> row = new List<string> ();
		string cell = string.Empty;

		// CRLF is folded to LF first so a Windows line ending closes one row instead of also
		// adding an empty one.
		csvTxt = csvTxt.Replace ("\r\n","\n");
		bool quatIn = false;
		foreach (char w in csvTxt) {
			if (comma == w) {
				if (quatIn) {
					cell += w;
				} else {
					row.Add (cell);
					cell = string.Empty;
				}
			} else if (quat == w) {
				quatIn = !quatIn;
			} else if (w == '\n' || w == '\r') {
				if (quatIn) {
					cell += w;
				} else {
					row.Add (cell);
					list.Add (row);
					row = new List<string> ();
					cell = string.Empty;
				}
			} else {
				cell += w;
			}
		}

		// A last line with no trailing newline still becomes a row.
		if (row.Count > 0 || cell.Length > 0) {
			row.Add (cell);
			list.Add (row);
		}
		int rn = list.Count;
		if (rn <= 0) {
			return false;
		}
		// Only the first row's width is checked; later rows keep their own lengths, and colNum
		// reports the first row's.
		int cn = list [0].Count;
		if (cn <= 0) {
			return false;
		}

		mCells = new string[rn][];
		for (int r = 0; r < rn; ++r) {
			mCells [r] = list [r].ToArray ();
		}
		return true;
	}

	//行数
	public int rowNum {
		get {
			if (mCells == null) {
				return 0;
			}
			return mCells.Length;
		}
	}

	//列数
	public int colNum {
		get {
			if (mCells == null) {
				return 0;
			}
			if (mCells [0] == null) {
				return 0;
			}
			return mCells [0].Length;
		}
	}

	//行
	public string[] this [int r] {
		get {
			if (mCells == null) {
				return null;
			}
			if (r < 0) {
				return null;
			}
			if (r >= mCells.Length) {
				return null;
			}
			return mCells [r];
		}
	}

	//列
	public string this [int r, int c] {
		get {
			if (mCells == null) {
				return null;
			}
			if (r < 0 || c < 0) {
				return null;
			}
			if (r >= mCells.Length) {
				return null;
			}
			if (mCells [r] == null) {
				return null;
			}
			if (c >= mCells [r].Length) {
				return null;
			}
			return mCells [r] [c];
		}
	}

	// ＣＳＶデータ
	private string[][] mCells;
}
