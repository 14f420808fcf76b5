// Number formatting shared by the math types' ToString (own code): invariant culture, and no "-0.0" (old Mono printed "0.0").
using System.Globalization;

namespace UnityEngine
{
    internal static class UFmt
    {
        internal static string F(float v, string format)
        {
            string s = v.ToString(format, CultureInfo.InvariantCulture);
            if (s.Length > 1 && s[0] == '-' && s.Trim('-', '0', '.') == "") s = s.Substring(1);
            return s;
        }
    }
}
