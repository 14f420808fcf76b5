using UnityEngine;

/// <summary>
/// ResourceObj
/// </summary>
public class ResourceObj
{
	// FLG
	public const int SHIFT_FILE_TYPE 		= 0;
	/// <summary>
	/// Flag layout: file type in bits 0-7, resource type in bits 8-15, group id from bit 16.
	/// </summary>
	public const int SHIFT_RESOURCE_TYPE 	= 8;
	public const int SHIFT_GROUP_ID 		= 16;
	public const int SHIFT_UNIQUE_ID 		= 24;
	//--------------------------------------------------------------
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="uFlg"> uint  :  File類識別ID.</param>
	/// <param name="fileName"> string  : 読み込んだときのkey.</param>
	public ResourceObj(ulong uFlg, string fileName)
	{
		// FLG
		m_uFlg = uFlg;
		// key
		m_FileName = fileName;
	}

	// Resource given by create / SetResource to an object made with the parameterless
	// constructor (ResourcesManager.load). The subclasses keep their own.
	private object mCreated;

	public ResourceObj()
	{
	}

	/// <summary>
	/// Text types (Json, Txt) take the text itself and hold it at once (ResourcesManager calls
	/// this without running the enumerator); other types load path from Resources (the art is
	/// missing, so this gives the placeholder or null).
	/// </summary>
	public System.Collections.IEnumerator create(string pathOrText, eResFileType type)
	{
		if (type == eResFileType.Json || type == eResFileType.Txt) {
			mCreated = pathOrText;
		}
		else if (type == eResFileType.Png || type == eResFileType.Jpg) {
			mCreated = Resources.Load(pathOrText, typeof(Texture2D));
		}
		else if (type == eResFileType.AssetBundle || type == eResFileType.Spine) {
			// A downloaded bundle: its main asset is the placeholder named by the path (a prefab
			// from views/, or a blank skeleton), as LoadBundle reads it.
			string assetPath = System.IO.Path.ChangeExtension(pathOrText, null);
			mCreated = new AssetBundle { mainAsset = Resources.Load(assetPath, type == eResFileType.Spine ? typeof(SkeletonDataAsset) : typeof(GameObject)) };
		}
		else {
			mCreated = Resources.Load(pathOrText);
		}
		return new object[0].GetEnumerator();
	}

	public System.Collections.IEnumerator create(Object obj, eResFileType type)
	{
		SetResource(obj, type);
		return new object[0].GetEnumerator();
	}

	public void SetResource(Object obj, eResFileType type)
	{
		mCreated = (obj != null) ? obj : null;
	}

	//--------------------------------------------------------------
	//　プロパティ
	//--------------------------------------------------------------
	// FLG
	public ulong 	m_uFlg 		{ get; private set; }
	// 読み込んだときのkey
	public string 	m_FileName	{ get; private set; }
	//--------------------------------------------------------------
	// uintからの解析
	//--------------------------------------------------------------
	public uint GetFileType()
	{
		return GetParseValue(m_uFlg, SHIFT_FILE_TYPE);
	}
	public uint GetResourceType()
	{
		return GetParseValue(m_uFlg, SHIFT_RESOURCE_TYPE);
	}
	public uint GetGroupID()
	{
		return GetParseValue(m_uFlg, SHIFT_GROUP_ID);
	}
	
	public static uint GetParseValue(ulong uKey, int nShift)
	{
		// Any shift other than the three listed cases keeps only 4 bits.
		uint mask = 0x000F;
		switch(nShift)
		{
		case SHIFT_FILE_TYPE:
		case SHIFT_RESOURCE_TYPE: mask = 0x00FF; break;
		// The group id takes 32 bits from bit 16, and the uint cast keeps exactly those bits.
		case SHIFT_GROUP_ID: mask = 0xFFFFFFFF; break;
		}
		// Example: flag 0x50203 gives file type 3 at shift 0, resource type 2 at shift 8, and
		// group 5 at shift 16.
		return (uint)((uKey >> nShift) & mask);
	}

	public static ulong MakeResourceFlg(uint uGourpId, uint uSubGourpId, uint uResourceId, uint uResourceType, uint uFileType)
	{
		// Only the group, resource type and file type are packed into the flag. Example: group 5,
		// type 2, file 3 gives 0x50203. A file type above 0xFF spills into the resource type bits.
		return (((ulong)uGourpId << SHIFT_GROUP_ID) | (uResourceType << SHIFT_RESOURCE_TYPE) | (uFileType));
	}
	//--------------------------------------------------------------
	// 所持リソース取得
	//--------------------------------------------------------------
	/** 所持リソース取得
	 * @param Index番号 << ２つ保持しているリソース項目から、どちらかのリソースを取得するのに使用 0始まり
	 * @warning 型はそのままで返ってくるので、型が違えば型変換を行わなければいけない.
	 */
	public virtual object GetRes( int nIdx = 0 ){
		// The base class holds no resource, so it returns null and IsError is true.
		return nIdx == 0 ? mCreated : null;
	}
	//--------------------------------------------------------------
	/** 所持している AssetBundleを取得
	 * @param resource内のindex番号
	 */
	public AssetBundle GetAssetBundle( int nIdx = 0 ){
		return GetRes(nIdx) as AssetBundle;
	}
	//--------------------------------------------------------------
	/** 所持しているリソースのAtlasを取得
	 */
	public UIAtlas GetAtlas( int nIdx = 0 ){
		// Uses the given index and does not check for null. This needs an AssetBundle at that index
		// whose mainAsset has a UIAtlas.
		AssetBundle assetBundle = GetAssetBundle(nIdx);
		GameObject go = assetBundle.mainAsset as GameObject;
		if(go){
			return go.GetComponent<UIAtlas>();
		}
		return null;
	}
	//--------------------------------------------------------------
	/** 当リソースの存在数を取得
	 */
	public virtual int GetResCount()
	{
		return mCreated != null ? 1 : 0;
	}
	//--------------------------------------------------------------
	/** リソースを所持していなければエラー
	 */
	public bool IsError()
	{
		return GetResCount() == 0;
	}
	//--------------------------------------------------------------
	public void Release()
	{
		// OnRelease runs only when the manager reports that it released this object.
		if(ResourcesManager.Release(this, false))
		{
			OnRelease();
		}
	}
	//--------------------------------------------------------------
	public void ReleaseForce()
	{
		if(ResourcesManager.Release(this, true))
		{
			OnRelease();
		}
	}

	//--------------------------------------------------------------
	protected virtual void OnRelease()
	{
		// With no resource held, there is nothing to unload.
		if(IsError())
			return;

		// In the InResources load mode, this step unloads or destroys nothing.
		if(ResourcesManager.loadType == ResourcesManager.LoadType.InResources)
			return;
		
		switch(GetResourceType())
		{
		case (uint)eResType.AssetBundle:
			AssetBundle asset = GetRes(0) as AssetBundle;
			if(asset != null){
				// Unload(true) also destroys objects already loaded from the bundle.
				asset.Unload(true);
				asset = null;
			}
			break;
		case (uint)eResType.Texture2D:
			Texture2D texture = GetRes(0) as Texture2D;
			if(texture){
				// Passing true as the second argument allows a Texture2D asset to be destroyed.
				Texture2D.DestroyImmediate(texture, true);
			}
			break;
		case (uint)eResType.Resources_LoadAll:

			break;

		}
	}
}


//------------------------------------------------------------------
/// <summary>
/// ResourceObj_One
/// </summary>
public class ResourceOne : ResourceObj
{
	// 格納している素材データ
	private object m_Res;
	//--------------------------------------------------------------
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="uKey"> ulong  :  File類識別ID.</param>
	/// <param name="fileName"> string  : 読み込んだときのkey.</param>
	/// <param name="res"> object  : Load完了したアセット.</param>
	public ResourceOne(ulong uKey, string fileName, object res) : base(uKey, fileName)
	{
		// リソースを格納
		m_Res = res;
	}
	public override object GetRes( int nIdx = 0 ){
		return m_Res;
	}
	//--------------------------------------------------------------
	public override int GetResCount()
	{
		return (m_Res == null) ? 0 : 1;
	}
	//--------------------------------------------------------------
	protected override void OnRelease()
	{
		// The base class unloads the resource first, while GetRes can still return it. Only then
		// is the reference cleared.
		base.OnRelease();
		m_Res = null;
	}
}


//------------------------------------------------------------------
/// <summary>
/// ResourceArray
/// </summary>
public class ResourceArray : ResourceObj
{
	// 格納している素材データ.配列
	private object[] m_ResArray;
	//--------------------------------------------------------------
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="uKey"> ulong  :  File類識別ID.</param>
	/// <param name="fileName"> string  : 読み込んだときのkey.</param>
	/// <param name="res"> object[]  : Load完了したアセット.</param>
	public ResourceArray(ulong uKey, string fileName, object[] res) : base(uKey, fileName)
	{
		// リソースを格納
		int count = res.Length;
		// Copies the elements into a new array, so later changes to the caller's array do not
		// affect this object. A null res throws here.
		m_ResArray = new object[count];
		for(int i = 0; i < count; ++i)
		{
			m_ResArray[i] = res[i];
		}
	}
	public override object GetRes( int nIdx = 0 ){
		// An index out of range, or any index after release, gives null.
		if(nIdx >= 0 && nIdx < GetResCount()){
			return m_ResArray[nIdx];
		}
		return null;
	}
	//--------------------------------------------------------------
	public override int GetResCount()
	{
		if(m_ResArray == null) return 0;
		return m_ResArray.Length;
	}
	//--------------------------------------------------------------
	protected override void OnRelease()
	{
		// Unloads first through element 0, then drops the array so GetResCount becomes 0.
		base.OnRelease();
		m_ResArray = null;
	}
}
