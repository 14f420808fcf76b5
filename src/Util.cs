using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Parenting, bit flags, storage paths, request signing and a few conversions shared by the game.
/// </summary>
public static class Util
{
	/// <summary>Replacements for the separators of the web-view parameters before encryption.</summary>
	public const string ESCAPE_AND = "%26";
	public const string ESCAPE_EQUALS = "%3D";

	// The real web-view key and IV are not in the source; these placeholders keep the sizes AES needs
	// (32-byte key, 16-byte IV).
	private const string AES_KEY_PLACEHOLDER = "YOUR_WEB_AES_KEY_32_BYTES_LONG__";
	private const string AES_IV_PLACEHOLDER = "YOUR_WEB_AES_IV_";

	// Values sent as device_cd / os_type; download folders are split the same way (ios/, and/).
	private const int OS_TYPE_IOS = 1;
	private const int OS_TYPE_ANDROID = 2;

	#region 親子付け
	/// <summary>
	/// Puts child under parent and resets its local transform (position zero, no rotation, scale
	/// one). The layer is left as it is: callers that need the parent's layer set it themselves.
	/// </summary>
	public static void Attach(this Transform parent, Transform child)
	{
		if (child == null) {
			return;
		}
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}

	public static void Attach(this GameObject parent, GameObject child)
	{
		if (child == null) {
			return;
		}
		Attach(parent != null ? parent.transform : null, child.transform);
	}
	#endregion

	#region ビット操作
	/// <summary>True when any bit of bit is set in flags.</summary>
	public static bool IsBit(uint flags, uint bit)
	{
		return (flags & bit) != 0;
	}

	/// <summary>True when every bit of bit is set in flags.</summary>
	public static bool IsAllBit(uint flags, uint bit)
	{
		return (flags & bit) == bit;
	}

	public static void SetBit(ref uint flags, uint bit)
	{
		flags |= bit;
	}

	public static void ResetBit(ref uint flags, uint bit)
	{
		flags &= ~bit;
	}
	#endregion

	/// <summary>
	/// Battle delta time (scaled by the battle's master rate) while a battle runs, otherwise the
	/// frame's delta time.
	/// </summary>
	public static float deltaTime
	{
		get
		{
			if (SingletonMonoBehaviour<BattleTimeManager>.isInstance) {
				return SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			}
			return Time.deltaTime;
		}
	}

	#region パス
	/// <summary>Folder of the player's own saves (user, quest, items, billing, battle).</summary>
	public static string GetDocumentPath()
	{
		return GetFolder(Path.Combine(Application.persistentDataPath, "Documents"));
	}

	/// <summary>Folder of the downloaded data (master, text, resources); no trailing separator.</summary>
	public static string GetDownloadDataPath()
	{
		return GetFolder(Path.Combine(Application.persistentDataPath, "download"));
	}

	/// <summary>
	/// Folder of the separate urawaza downloads. It ends with a separator, as callers append
	/// "urawaza/movie/" to it directly.
	/// </summary>
	public static string GetUrawazaTempDataPath()
	{
		return GetFolder(Path.Combine(Application.persistentDataPath, "temp")) + "/";
	}

	private static string GetFolder(string path)
	{
		if (!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}
		return path;
	}
	#endregion

	/// <summary>
	/// Screen-space match of a world point: projects pos through mainCam and puts it back on the UI
	/// camera's plane (z 0).
	/// </summary>
	public static Vector3 ConvertPosition2Dfrom3D(Vector3 pos, Camera mainCam, Camera uiCam)
	{
		Vector3 screen = mainCam.WorldToScreenPoint(pos);
		screen.z = 0f;
		Vector3 world = uiCam.ScreenToWorldPoint(screen);
		world.z = 0f;
		return world;
	}

	/// <summary>Sets the layer of go and every object below it.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) {
			return;
		}
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) {
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>1 on iOS, 2 on Android and on every other platform (the game's main target).</summary>
	public static int GetOSType()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return OS_TYPE_IOS;
		}
		return OS_TYPE_ANDROID;
	}

	#region 暗号
	/// <summary>MD5 of the UTF-8 text as 32 lowercase hex digits.</summary>
	public static string GetMD5Hash(string text)
	{
		using (MD5 md5 = MD5.Create()) {
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// AES-256-CBC (PKCS7) of the UTF-8 text, Base64 encoded and escaped so it can stand as one URL
	/// query value.
	/// </summary>
	public static string EncryptAES(string text)
	{
		using (Aes aes = Aes.Create()) {
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.UTF8.GetBytes(AES_KEY_PLACEHOLDER);
			aes.IV = Encoding.UTF8.GetBytes(AES_IV_PLACEHOLDER);
			byte[] src = Encoding.UTF8.GetBytes(text ?? string.Empty);
			using (ICryptoTransform enc = aes.CreateEncryptor()) {
				byte[] dst = enc.TransformFinalBlock(src, 0, src.Length);
				return Uri.EscapeDataString(Convert.ToBase64String(dst));
			}
		}
	}
	#endregion
}
