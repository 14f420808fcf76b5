using System.Collections.Generic;

/// <summary>
/// テキスト（文字列列）をまとめて扱う処理
/// </summary>
public class TextList
{
	private Dictionary<string, string> mTable;
	
	public TextList()
	{
		mTable = new Dictionary<string, string>();
	}

	/// <summary>
	/// 項目追加
	/// </summary>
	public void AddText(string key, string val)
	{
		// Dictionary.Add throws on a duplicate key.
		mTable.Add(key, val);
	}
	
	/// <summary>
	/// リソースライブラリから読んだテキスト（CSV形式）を入力する
	/// （CSV文字列は「key,value」となっていること）
	/// </summary>
	public void AddCsv(string csv, int defColNum = 1)
	{
		var csvd = new CsvData(csv, ',', '\"');

		for (int i = 0; i < csvd.rowNum; i++)
		{
			// Falls back to column 1 when the requested column is past colNum; duplicate keys in
			// the CSV throw.
			mTable.Add(csvd[i, 0], (defColNum <= csvd.colNum) ? csvd[i, defColNum] : csvd[i, 1]);
		}
	}

	/// <summary>
	/// Gets the <see cref="TextList"/> with the specified key.
	/// </summary>
	/// <param name="key">Key.</param>
	public string this[string key]
	{
		get
		{
			if(!mTable.ContainsKey(key))
			{
				// Missing keys give an empty string, not an exception.
				return string.Empty;
			}
			
			return mTable[key];
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Clear()
	{
		mTable.Clear();
	}
	
	/// <summary>
	/// テキストリストの取得
	/// </summary>
	public List<string> GetTextList()
	{
		var ret = new List<string>();
		foreach (var t in mTable.Values)
		{
			ret.Add(t);
		}
		return ret;
	}

	/// <summary>
	/// Gets the count.
	/// </summary>
	public int Count
	{
		get { return mTable.Count; }
	}
}
