/*
 * Generic master table that turns a list of raw rows into T instances, calling each row's Init in
 * source order. Rows are read by list position or by mst_id, the latter a linear search returning
 * the first match or default.
 */
using System.Collections.Generic;
using System.Linq;

public class Data_master<T> : DataBase where T : mst_base, new()
{
    private List<T> mList;

	public Data_master(object obj) : base(obj){}
	public Data_master() : base(){ mList = new List<T>(); }

    public List<T> list { get { return mList; } }
    /// <summary>
    /// Positional access throws when idx is out of range, unlike the id lookup.
    /// </summary>
    public T this[int idx] { get { return mList[idx]; } }

    public T this[ulong mst_id]
    {
        get
        {
            return mList.FirstOrDefault<T>(m => m.mst_id == mst_id);
        }
    }


    public override void Init(object obj)
    {
		base.Init(obj);
        
		mList = new List<T>();
		
        // Any other object type leaves the table empty instead of failing.
        List<object> itObj = obj as List<object>;
        if (itObj != null)
        {
            foreach (object o in itObj)
            {
                T ins = new T();
                ins.Init(o);
                mList.Add(ins);
            }
        }
    }
}
