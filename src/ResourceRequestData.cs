/// <summary>
/// Resource Requestインデックスデータクラス
/// </summary>
public class ResourceRequestData
{
	public ulong m_uKey { get; set;}
	public string m_strFileName { get; set;}
	public string m_strFilePath { get; set;}

	public ResourceRequestData(){}
	/// <summary>
	/// File path defaults to null when omitted; the parameterless constructor leaves all three
	/// properties at their defaults.
	/// </summary>
	public ResourceRequestData(ulong uKey, string fileName, string filePath = null){
		m_uKey = uKey; m_strFileName = fileName; m_strFilePath = filePath;
	}
}
