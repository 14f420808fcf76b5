using System;
using System.Collections.Generic;

public class Pool<T>
{
	List<T> m_List = new List<T>();
	System.Func<T> m_OnAdd;
	System.Func<T,bool> m_OnJudgeUsable;

	/// <summary>
	/// 足りなかった場合用の作成関数
	/// 在庫数
	/// </summary>
	public Pool(System.Func<T> onAdd, System.Func<T,bool> onJudgeUsable, int stock = 0)
	{
		// The stock items are created at once, through the same factory as items added later.
		m_OnAdd = onAdd;
		m_OnJudgeUsable = onJudgeUsable;
		AddStock(stock);
	}

	/// <summary>
	/// 新規作成
	/// </summary>
	T Add()
	{
		var item = m_OnAdd();
		m_List.Add(item);
		return item;
	}

	/// <summary>
	/// ストック数増やす
	/// </summary>
	public void AddStock(int num)
	{
		for(int i=0;i<num;i++) Add();
	}

	/// <summary>
	/// リストを渡す
	/// </summary>
	public List<T> GetList()
	{
		// The live list is returned, not a copy; changes made by callers affect the pool.
		return m_List;
	}

	/// <summary>
	/// 取得
	/// ・なければ新規作成する
	/// ・あればそれを返す
	/// </summary>
	public T Get()
	{
		// 使用可能をリストから探す
		foreach(var item in m_List)
		{
			// Returns the first item judged usable without marking it, so two calls before it is
			// used can return the same item.
			if(m_OnJudgeUsable(item))
			{
				return item;
			}
		}

		// リストにないので新規作成して返す
		return Add();
	}
}
