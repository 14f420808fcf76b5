using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads one value of a decoded JSON object as the type the caller asks for. The server may send a
/// number as a number (long or double) or as a string, so both are accepted. A missing key, a null
/// or an unreadable value gives default(T): 0, null, false or DateTime.MinValue.
/// </summary>
public static class DataGetter
{
	public static T GetDictData<T>(Dictionary<string, object> dict, string key)
	{
		if (dict == null || key == null) {
			return default(T);
		}
		object value;
		if (!dict.TryGetValue(key, out value) || value == null) {
			return default(T);
		}
		if (value is T) {
			return (T)value;
		}
		try {
			object converted = ConvertValue(value, typeof(T));
			return converted == null ? default(T) : (T)converted;
		}
		catch (Exception) {
			return default(T);
		}
	}

	private static object ConvertValue(object value, Type type)
	{
		CultureInfo inv = CultureInfo.InvariantCulture;
		string text = value as string;

		if (type == typeof(string)) {
			if (value is bool) {
				return ((bool)value) ? "1" : "0";
			}
			IFormattable f = value as IFormattable;
			return f != null ? f.ToString(null, inv) : value.ToString();
		}
		if (type == typeof(DateTime)) {
			if (text != null) {
				DateTime date;
				if (DateTime.TryParse(text, inv, DateTimeStyles.AssumeLocal, out date)) {
					return date;
				}
				long seconds;
				if (!long.TryParse(text, NumberStyles.Integer, inv, out seconds)) {
					return null;
				}
				value = seconds;
			}
			// A number is taken as Unix seconds.
			return DateTimeOffset.FromUnixTimeSeconds(System.Convert.ToInt64(value, inv)).LocalDateTime;
		}
		if (type == typeof(bool)) {
			if (text != null) {
				bool b;
				if (bool.TryParse(text, out b)) {
					return b;
				}
				return ToDecimal(text) != 0m;
			}
			return System.Convert.ToDecimal(value, inv) != 0m;
		}
		if (type.IsEnum) {
			if (text != null && !IsNumber(text)) {
				return Enum.Parse(type, text, true);
			}
			decimal number = text != null ? ToDecimal(text) : System.Convert.ToDecimal(value, inv);
			Type under = Enum.GetUnderlyingType(type);
			return Enum.ToObject(type, ToIntegral(number, under));
		}
		if (type.IsPrimitive || type == typeof(decimal)) {
			decimal number;
			if (text != null) {
				if (text.Length == 0) {
					return null;
				}
				number = ToDecimal(text);
			}
			else if (value is bool) {
				number = ((bool)value) ? 1m : 0m;
			}
			else {
				number = System.Convert.ToDecimal(value, inv);
			}
			if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) {
				return System.Convert.ChangeType(number, type, inv);
			}
			return ToIntegral(number, type);
		}
		// Lists and dictionaries come as MiniJSON builds them; anything else of another shape is
		// not readable.
		return null;
	}

	private static bool IsNumber(string text)
	{
		decimal d;
		return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
	}

	private static decimal ToDecimal(string text)
	{
		return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>Drops any fraction, then wraps like an unchecked cast (e.g. -1 read as uint).</summary>
	private static object ToIntegral(decimal number, Type type)
	{
		decimal whole = decimal.Truncate(number);
		ulong bits = whole < 0 ? unchecked((ulong)(long)whole) : (ulong)whole;
		if (type == typeof(byte)) return unchecked((byte)bits);
		if (type == typeof(sbyte)) return unchecked((sbyte)bits);
		if (type == typeof(short)) return unchecked((short)bits);
		if (type == typeof(ushort)) return unchecked((ushort)bits);
		if (type == typeof(int)) return unchecked((int)bits);
		if (type == typeof(uint)) return unchecked((uint)bits);
		if (type == typeof(long)) return unchecked((long)bits);
		if (type == typeof(ulong)) return bits;
		if (type == typeof(char)) return unchecked((char)bits);
		return null;
	}
}
