/*
 * Turns the "download_list" array of a response into DownloadData entries, each parsed by
 * DownloadData.SetData(object). datas and the indexer stay null until SetData runs, and each call
 * replaces the previous list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownloadList
{
    private List<DownloadData> mDatas = null;
    
    public List<DownloadData> datas
    {
        get
        {
            return this.mDatas;
        }
    }

    public DownloadData this[int idx]
    {
        get
        {
            return this.mDatas[idx];
        }
    }

    public DownloadList()
    {
        mDatas = null;
    }

    public void SetData(object obj)
    {
        mDatas = new List<DownloadData>();
        DataBase wk = new DataBase(obj);
        List<object> list = wk.getValue<List<object>>("download_list");
        foreach( object item in list )
        {
            DownloadData data = new DownloadData();
            data.SetData(item);
            mDatas.Add(data);
        }
    }
}
