/*
 * Extension helpers used across the game: one toggles a UIButton and outlines its label, the
 * Transform helpers read or replace local or world position and local scale one axis at a time,
 * ToStringFields walks an object's fields by reflection and renders them as an indented text tree,
 * and the string helpers measure display width. The width path is a chain: GetLengthZenkau strips
 * bracketed codes with GetWithoutColorCode, then asks IsZenaku about each character, and IsZenaku
 * uses GetByteNum's UTF-8 byte count. No state is kept between calls.
 */
using UnityEngine;
using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// クラスの拡張
/// </summary>
public static class ClassExtension
{
	/// <summary>
	/// 有効化
	/// </summary>
	public static void SetEnable(this UIButton button, UILabel lbl, bool isEnabled, Color32 color)
	{
		// The label is given the Outline effect and the passed color whatever isEnabled is, so the
		// caller picks the color for the enabled or disabled look; a null lbl changes only the
		// button.
		button.isEnabled = isEnabled;

		if( lbl != null )
		{
			lbl.effectStyle = UILabel.Effect.Outline;
			lbl.effectColor = color;
		}
	}

    /// <summary>
    /// 親の設定
    /// </summary>
    public static void SetParent(this Transform trans, GameObject parent)
    {
        // parent is dereferenced before anything else runs, so a null reference here throws and
        // leaves trans unchanged.
        SetParent(trans, parent.transform);
    }

    /// <summary>
    /// 親の設定
    /// </summary>
    public static void SetParent(this Transform trans, Transform parent)
    {
        // After reparenting, local position is forced to zero and local scale to one, so the child
        // sits on the parent's origin at the parent's scale; rotation is left as it was. A call
        // written as trans.SetParent(someTransform) binds to Transform's own instance method,
        // because instance methods win over extensions, so this overload runs only when called
        // statically as above.
        trans.parent = parent;
        SetPos(trans, Vector3.zero);
        SetScale(trans, Vector3.one);
    }
	
	/// <summary>
	/// ローカルX座標の指定
	/// </summary>
	public static void SetPosX(this Transform t, float x)
	{
		// Vector3 is a struct and localPosition returns a copy, so the copy is edited and assigned
		// back; writing t.localPosition.x directly does not compile. For example, (1,2,3) with x =
		// 5 becomes (5,2,3).
		Vector3 pos = t.transform.localPosition;
		pos.x = x;
		t.transform.localPosition = pos;
	}

	/// <summary>
	/// ローカルX座標の取得
	/// </summary>
	public static float GetPosX(this Transform t)
	{
		return t.transform.localPosition.x;
	}
	
	/// <summary>
	/// ローカルY座標の指定
	/// </summary>
	public static void SetPosY(this Transform t, float y)
	{
		// Same copy, edit and write-back as SetPosX, applied to y only.
		Vector3 pos = t.transform.localPosition;
		pos.y = y;
		t.transform.localPosition = pos;
	}

	/// <summary>
	/// ローカルY座標の取得
	/// </summary>
	public static float GetPosY(this Transform t)
	{
		return t.transform.localPosition.y;
	}
	
	/// <summary>
	/// ローカルZ座標の指定
	/// </summary>
	public static void SetPosZ(this Transform t, float z)
	{
		// Same copy, edit and write-back, applied to z only.
		Vector3 pos = t.transform.localPosition;
		pos.z = z;
		t.transform.localPosition = pos;
	}

	/// <summary>
	/// ローカルZ座標の取得
	/// </summary>
	public static float GetPosZ(this Transform t)
	{
		return t.transform.localPosition.z;
	}
	
	/// <summary>
	/// ローカル座標の指定
	/// </summary>
	public static void SetPos(this Transform t, float x, float y, float z)
	{
		// The current value is read but all three components are replaced, so the result equals
		// new Vector3(x, y, z) in the parent's space.
		Vector3 pos = t.transform.localPosition;
		pos.x = x;
		pos.y = y;
		pos.z = z;
		t.transform.localPosition = pos;
	}
	
	/// <summary>
	/// ローカル座標の指定
	/// </summary>
	public static void SetPos(this Transform t, Vector3 pos)
	{
		// Coordinates are relative to the parent; with no parent, local and world position are the
		// same.
		t.transform.localPosition = pos;
	}
	
	/// <summary>
	/// ローカル座標の取得
	/// </summary>
	public static Vector3 GetPos(this Transform t)
	{
		return t.transform.localPosition;
	}
	
	/// <summary>
	/// 座標のX指定
	/// </summary>
	public static void SetWorldPosX(this Transform t, float x)
	{
		// This edits world position, so under a rotated or scaled parent a change to world x can
		// alter several local components at once.
		Vector3 pos = t.transform.position;
		pos.x = x;
		t.transform.position = pos;
	}
	
	/// <summary>
	/// 座標のX取得
	/// </summary>
	public static float GetWorldPosX(this Transform t)
	{
		return t.transform.position.x;
	}
	
	/// <summary>
	/// 座標のY指定
	/// </summary>
	public static void SetWorldPosY(this Transform t, float y)
	{
		Vector3 pos = t.transform.position;
		pos.y = y;
		t.transform.position = pos;
	}
	
	/// <summary>
	/// 座標のY取得
	/// </summary>
	public static float GetWorldPosY(this Transform t)
	{
		return t.transform.position.y;
	}
	
	/// <summary>
	/// 座標のZ指定
	/// </summary>
	public static void SetWorldPosZ(this Transform t, float z)
	{
		Vector3 pos = t.transform.position;
		pos.z = z;
		t.transform.position = pos;
	}
	
	/// <summary>
	/// 座標のZ取得
	/// </summary>
	public static float GetWorldPosZ(this Transform t)
	{
		return t.transform.position.z;
	}
	
	/// <summary>
	/// 座標の指定
	/// </summary>
	public static void SetWorldPos(this Transform t, float x, float y, float z)
	{
		// As with the local version, every component is overwritten, so only the passed x, y and z
		// matter.
		Vector3 pos = t.transform.position;
		pos.x = x;
		pos.y = y;
		pos.z = z;
		t.transform.position = pos;
	}
	
	/// <summary>
	/// 座標の指定
	/// </summary>
	public static void SetWorldPos(this Transform t, Vector3 pos)
	{
		t.transform.position = pos;
	}
	
	/// <summary>
	/// 座標の取得
	/// </summary>
	public static Vector3 GetWorldPos(this Transform t)
	{
		return t.transform.position;
	}

	
	/// <summary>
	/// スケールのX指定
	/// </summary>
	public static void SetScaleX(this Transform t, float x)
	{
		// localScale is relative to the parent, so the visible size also depends on every
		// ancestor's scale.
		Vector3 s = t.transform.localScale;
		s.x = x;
		t.transform.localScale = s;
	}
	
	/// <summary>
	/// スケールのX取得
	/// </summary>
	public static float GetScaleX(this Transform t)
	{
		return t.transform.localScale.x;
	}
	
	/// <summary>
	/// スケールのY指定
	/// </summary>
	public static void SetScaleY(this Transform t, float y)
	{
		Vector3 s = t.transform.localScale;
		s.y = y;
		t.transform.localScale = s;
	}
	
	/// <summary>
	/// スケールのY取得
	/// </summary>
	public static float GetScaleY(this Transform t)
	{
		return t.transform.localScale.y;
	}
	
	/// <summary>
	/// スケールのZ指定
	/// </summary>
	public static void SetScaleZ(this Transform t, float z)
	{
		Vector3 s = t.transform.localScale;
		s.z = z;
		t.transform.localScale = s;
	}
	
	/// <summary>
	/// スケールのZ取得
	/// </summary>
	public static float GetScaleZ(this Transform t)
	{
		return t.transform.localScale.z;
	}
	
	/// <summary>
	/// スケールの指定
	/// </summary>
	public static void SetScale(this Transform t, float x, float y, float z)
	{
		// All three components are replaced, so this equals assigning new Vector3(x, y, z) to
		// localScale.
		Vector3 s = t.transform.localScale;
		s.x = x;
		s.y = y;
		s.z = z;
		t.transform.localScale = s;
	}
	
	/// <summary>
	/// スケールの指定
	/// </summary>
	public static void SetScale(this Transform t, Vector3 pos)
	{
		// Despite its name, pos is applied as the local scale.
		t.transform.localScale = pos;
	}
	
	/// <summary>
	/// スケールの取得
	/// </summary>
	public static Vector3 GetScale(this Transform t)
	{
		return t.transform.localScale;
	}

    /// <summary>
    /// string, string[] and arrays of value types are printed inline. Any other reference-type field
    /// with a value, arrays included, is expanded recursively after the inline fields.
    /// </summary>
    private static bool IsCheckClassType(FieldInfo f)
    {
        // Structs and enums are not classes, so they are printed inline through their ToString.
        // For example, int[] and string[] return false, while List<int> or object[] return true
        // and are expanded.
        if (!f.FieldType.IsClass)
            return false;


        Type type = f.FieldType;
        if (type == typeof(string) || type == typeof(string[]) || (type.IsArray && type.GetElementType().IsValueType))
            return false;

        return true;
    }
    /// <summary>
    /// Joins elements with commas and writes "null" for null elements, so string[] {"a", null, "c"}
    /// gives "a,null,c". A null array gives "null" and an empty array gives an empty string, so the
    /// two can be told apart in the output.
    /// </summary>
    private static string ToStringFieldsArray<T>(T[] values)
    {
        if (values == null)
            return "null";
        if (values.Length == 0)
            return string.Empty;

        // The first element is handled before the loop so that commas fall only between elements.
        string retStr = values[0] != null ? values[0].ToString() : "null";
        for (int i = 1; i < values.Length; i++)
        {
            retStr += ",";
            if (values[i] == null)
            {
                retStr += "null";
                continue;
            }
            retStr += values[i];
        }
        return retStr;
    }

    /// <summary>
    /// クラスのメンバ変数群を文字列化する
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj">文字列化したいオブジェクト</param>
    /// <param name="space">空白数</param>
    /// <param name="objName">オブジェクト名（配列回した時の名前など）</param>
    /// <returns></returns>
    public static string ToStringFields<T>(this T obj, string space, string objName) where T : class
    {
        StringBuilder retString = new StringBuilder();
        // Each call writes a "[objName]" header at the current indent and then indents its own
        // fields by one more tab.
        retString.Append(space + "[" + objName + "]" + Environment.NewLine);
        space += "\t";

        List<FieldInfo> toRecursive = new List<FieldInfo>();

        // Static fields are not returned, and private fields declared in base classes are not
        // included by GetFields; IgnoreCase has no effect when no name is searched for.
        var fieldInfos = obj.GetType().GetFields(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        foreach (var f in fieldInfos)
        {
            string key = f.Name;
            // A null field becomes the text "null", which then fails the recursion check below, so
            // null reference fields are printed inline rather than expanded.
            string value = f.GetValue(obj) != null ? f.GetValue(obj).ToString() : "null";

            // Expandable fields are held back so that all inline fields print before any nested
            // block.
            if (value != "null" && IsCheckClassType(f))
            {
                toRecursive.Add(f);
                continue;
            }

            string loopValue = string.Empty;
            // Only the listed element types produce joined text. Any other array that reaches
            // here, such as an enum or struct array, or a null array of reference elements, leaves
            // loopValue empty and prints as "[key][]".
            if (f.FieldType.IsArray)
            {
                Type type = f.FieldType;
                if (type == typeof(bool[]))
                {
                    loopValue = ToStringFieldsArray<bool>(f.GetValue(obj) as bool[]);
                }
                else if (type == typeof(byte[]))
                {
                    loopValue = ToStringFieldsArray<byte>(f.GetValue(obj) as byte[]);
                }
                else if (type == typeof(sbyte[]))
                {
                    loopValue = ToStringFieldsArray<sbyte>(f.GetValue(obj) as sbyte[]);
                }
                else if (type == typeof(char[]))
                {
                    loopValue = ToStringFieldsArray<char>(f.GetValue(obj) as char[]);
                }
                else if (type == typeof(decimal[]))
                {
                    loopValue = ToStringFieldsArray<decimal>(f.GetValue(obj) as decimal[]);
                }
                else if (type == typeof(double[]))
                {
                    loopValue = ToStringFieldsArray<double>(f.GetValue(obj) as double[]);
                }
                else if (type == typeof(float[]))
                {
                    loopValue = ToStringFieldsArray<float>(f.GetValue(obj) as float[]);
                }
                else if (type == typeof(int[]))
                {
                    loopValue = ToStringFieldsArray<int>(f.GetValue(obj) as int[]);
                }
                else if (type == typeof(uint[]))
                {
                    loopValue = ToStringFieldsArray<uint>(f.GetValue(obj) as uint[]);
                }
                else if (type == typeof(long[]))
                {
                    loopValue = ToStringFieldsArray<long>(f.GetValue(obj) as long[]);
                }
                else if (type == typeof(ulong[]))
                {
                    loopValue = ToStringFieldsArray<ulong>(f.GetValue(obj) as ulong[]);
                }
                else if (type == typeof(short[]))
                {
                    loopValue = ToStringFieldsArray<short>(f.GetValue(obj) as short[]);
                }
                else if (type == typeof(ushort[]))
                {
                    loopValue = ToStringFieldsArray<ushort>(f.GetValue(obj) as ushort[]);
                }
                else if (type == typeof(string[]))
                {
                    loopValue = ToStringFieldsArray<string>(f.GetValue(obj) as string[]);
                }
            }
            else
            {
                // For an auto-property backing field named like "<Hp>k__BackingField", openIndex
                // is 0 and the last '>' is at 3, so Substring(1, 2) yields "Hp". The length
                // argument is only right when '<' is the first character.
                int openIndex = key.IndexOf('<');
                if (openIndex >= 0)
                {
                    //プロパティの場合 <Hp>::k_backingFieldから Hpだけに変える
                    key = key.Substring(openIndex + 1, key.LastIndexOf('>') - 1);
                }
                loopValue = value;
            }

            // Each inline field becomes one line of the form "[key][value]" at the current indent.
            retString.Append(space + string.Format("[{0}][{1}]", key, loopValue) + Environment.NewLine);
        }

        // Second pass: nested objects and arrays are expanded after all inline fields.
        foreach (var fieldInfo in toRecursive)
        {
            string key = fieldInfo.Name;
            int openIndex = key.IndexOf('<');
            if (openIndex >= 0)
            {
                //プロパティの場合 <Hp>::k_backingFieldから Hpだけに変える
                key = key.Substring(openIndex + 1, key.LastIndexOf('>') - 1);
            }

            if (fieldInfo.FieldType.IsArray)
            {
                retString.Append(space + "[" + key + "]" + Environment.NewLine);

                // Array covariance lets any array of reference elements be read as object[];
                // value-type element arrays never reach here because IsCheckClassType excludes
                // them.
                var objArray = fieldInfo.GetValue(obj) as object[];

                for (int i = 0; i < objArray.Length; i++)
                {
                    // Elements are labelled "key[i]" and indented one tab deeper than the array's
                    // own header line.
                    string keyName = key + "[" + i + "]";
                    if (objArray[i] == null)
                    {
                        // A null element still gets its "key[i]" header, followed by a "[null]"
                        // line one tab deeper.
                        retString.Append(space + "\t" + "[" + keyName + "]" + Environment.NewLine);
                        retString.Append(space + "\t\t" + "[null]" + Environment.NewLine);
                        continue;
                    }
                    // The element's runtime type drives GetFields even though T is object here, so
                    // its real fields are listed.
                    retString.Append(ToStringFields(objArray[i], "\t"+ space, keyName));
                }
            }
            else
            {
                // A non-array object is expanded with the already-indented space, so its header
                // aligns with sibling fields and its own fields go one tab deeper.
                retString.Append(ToStringFields(fieldInfo.GetValue(obj), space, key));
            }
        }

        return retString.ToString();
    }

	/// <summary>
	/// カラーコードを外した文字列を取得
	/// </summary>
	public static string GetWithoutColorCode( this string str )
	{
		// Drops every character from '[' through the next ']', brackets included; for example
		// "[ab]x[-]y" becomes "xy". Nesting is not tracked, so "[a[b]c]" yields "c", and an
		// unclosed '[' drops the rest of the string.
		bool	isAlliance	= false;
		char[]	c_tmp_list	= str.ToCharArray();
		string	strResult	= string.Empty;

		for( int i = 0; i < c_tmp_list.Length; i++ )
		{
			if( c_tmp_list[i] == '[' )
				isAlliance = true;
			else if( c_tmp_list[i] == ']' )
				isAlliance = false;
			else
			{
				if( !isAlliance )
					strResult += c_tmp_list[i];
			}
		}

		return strResult;
	}
	
	/// <summary>
	/// 文字列の長さを全角２バイト（半角１バイト）区切りに分けて取得する
	/// </summary>
	public static int GetLengthZenkau( this string str )
	{
		// Wide characters count 2 and others count 1 after codes are removed, and the total is
		// halved, rounding up. "あAB" gives 2+1+1 = 4, so the result is 2; "あA" gives 3, so the
		// result is 1+1 = 2.
		string lang  = str.GetWithoutColorCode();
		char[] tbuff = lang.ToCharArray();
		int lBuff    = 0;
		for( int n = 0; n < tbuff.Length; n++ ){
			lBuff += IsZenaku( tbuff[n] ) ? 2 : 1;
		}
		return lBuff/2 + lBuff%2;
	}
	
	/// <summary>
	/// 文字が全角であるか
	/// </summary>
	public static bool IsZenaku( this char c )
	{
		// A character is wide only when its UTF-8 form takes three or more bytes. 'é' (2 bytes)
		// counts as narrow, while all kana, including halfwidth katakana, count as wide. A lone
		// surrogate encodes as the 3-byte replacement character and so also counts as wide.
		int byteNum = c.ToString().GetByteNum();
		return byteNum > 2;
	}
	
	/// <summary>
	/// 文字列のバイト数を取得
	/// </summary>
	public static int GetByteNum( this string str )
	{
        // UTF-8 byte count: "A" is 1, "é" is 2 and "あ" is 3.
        Encoding enc = Encoding.GetEncoding("UTF-8");
		int byteNum = 0;
		byteNum = enc.GetByteCount(str);
		return byteNum;
	}
	
	/// <summary>
    /// デバッグ文字列
    /// </summary>
    [Conditional("CL_DEBUG")]
    public static void DebugLog<T>(this T obj) where T : class
    {
    }
}
