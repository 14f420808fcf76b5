/*
 * Guesses the Encoding of a string from bytes produced by BinaryWriter, which writes UTF-8 text
 * after a 7-bit encoded length prefix; that prefix is scanned along with the text. The checks run
 * in order: control bytes (giving Unicode or null), pure ASCII, ISO-2022-JP escape sequences, then
 * separate byte-pattern scores for Shift_JIS, EUC-JP and UTF-8. The highest score wins, and a tie
 * gives null.
 */
using System.Text;
using System.IO;

/// <summary>
/// エンコード方式解析
/// </summary>
public static class Encode
{
    /// <summary>
    /// エンコード方式を取得
    /// </summary>
    public static Encoding GetCode(string strings)
    {
        using (var ms = new MemoryStream())
        using (var bw = new BinaryWriter(ms))
        {
            // Writing through BinaryWriter makes the first byte the length prefix. An empty string
            // is the single byte 0x00, and a 1 to 6 byte string has a prefix of 0x01 to 0x06.
            bw.Write(strings);

            // ToArray returns only the bytes written, so length excludes unused capacity.
            byte[]	bytes	= ms.ToArray();
            int		length	= bytes.Length;

            byte	c1;
            byte	c2;
            byte	c3;
            byte	c4;

            // JISかどうかチェック
            bool	bIsJIS	= false;
            // Any byte at or below 0x06, or 0x7F or 0xFF, raises the flag. A 0x00 followed by a
            // byte at or below 0x7F returns Unicode at once. For example, "abc" has prefix 0x03,
            // so the flag is set and null is returned, while "abcdefg" has prefix 0x07, passes,
            // and is found to be ASCII.
            for (int i = 0; i < length; i++)
            {
                c1 = bytes[i];
                if (c1 <= 0x06 || c1 == 0x7F || c1 == 0xFF)
                {
                    bIsJIS = true;
                    if (c1 == 0x00 && ((i < length - 1) && (bytes[i+1] <= 0x7F)))
                        return Encoding.Unicode;	// JISとUnicodeの判別。0x00が含まれたらUnicode
                }
            }

            // Control bytes without the 0x00 pattern give null rather than a guess.
            if (bIsJIS)
                return null;

            // ASCIIかどうかチェック
            bool	bIsAscii	= true;
            // ASCII means no ESC byte and nothing at or above 0x80, since ESC is what the
            // ISO-2022-JP check relies on.
            for (int i = 0; i < length; i++)
            {
                c1 = bytes[i];
                if (c1 == 0x1B || (0x80<=c1))
                {
                    bIsAscii = false;
                    break;
                }
            }

            if (bIsAscii)
                return Encoding.ASCII;

            // JIS判別 -----------
            for (int i = 0; i < length - 2; i++)
            {
                // Looks for ISO-2022-JP escape sequences that begin with ESC (0x1B); every match
                // returns code page 50220. The length guards keep the 4-byte and 6-byte forms
                // within the buffer.
                c1 = bytes[i];
                c2 = bytes[i + 1];
                c3 = bytes[i + 2];

                if (c1 == 0x1B)
                {
                    if ((c2 == 0x24) && (c3 == 0x40))	    return Encoding.GetEncoding(50220);
                    else if ((c2 == 0x24) && (c3 == 0x42))	return Encoding.GetEncoding(50220);
                    else if ((c2 == 0x28) && (c3 == 0x42))	return Encoding.GetEncoding(50220);
                    else if ((c2 == 0x28) && (c3 == 0x4A))	return Encoding.GetEncoding(50220);
                    else if ((c2 == 0x28) && (c3 == 0x49))	return Encoding.GetEncoding(50220);
                    else if (i < length - 3)
                    {
                        c4	= bytes[i + 3];
                        if ((c2 == 0x24) && (c3 == 0x28) && (c4 == 0x44))
                            return Encoding.GetEncoding(50220);
                        else if (i < length - 5 &&
                            c2 == 0x26 && c3 == 0x40 && c4 == 0x1B && bytes[i + 4] == 0x24 && bytes[i + 5] == 0x42)
                        {
                            // JIS X 0213 || JIS X 0212 || ISO-2022-JP-1
                            return Encoding.GetEncoding(50220);
                        }
                    }
                }
            }
            
            // Each scorer adds the number of bytes in every pair or triple that fits its pattern
            // and skips past that match, so the scores are comparable byte counts.
            int sjis = 0;
            int euc = 0;
            int utf8 = 0;
            for (int i = 0; i < length - 1; i++)
            {
                c1 = bytes[i];
                c2 = bytes[i + 1];
                if (((0x81 <= c1 && c1 <= 0x9F) || (0xE0 <= c1 && c1 <= 0xFC)) &&
                    ((0x40 <= c2 && c2 <= 0x7E) || (0x80 <= c2 && c2 <= 0xFC)))
                {
                    sjis += 2;
                    i++;
                }
            }
            // EUC-JP accepts two-byte pairs in the 0xA1 to 0xFE range, 0x8E plus a kana byte, and
            // three-byte 0x8F sequences.
            for (int i = 0; i < length - 1; i++)
            {
                c1 = bytes[i];
                c2 = bytes[i + 1];
                if (((0xA1 <= c1 && c1 <= 0xFE) && (0xA1 <= c2 && c2 <= 0xFE)) ||
                    (c1 == 0x8E && (0xA1 <= c2 && c2 <= 0xDF)))
                {
                    euc += 2;
                    i++;
                }
                else if (i < length - 2)
                {
                    c3 = bytes[i + 2];
                    if (c1 == 0x8F && (0xA1 <= c2 && c2 <= 0xFE) &&
                        (0xA1 <= c3 && c3 <= 0xFE))
                    {
                        euc += 3;
                        i += 2;
                    }

                }
            }
            // UTF-8 counts only 2-byte and 3-byte sequences; 4-byte sequences add nothing to this
            // score.
            for (int i = 0; i < length - 1; i++)
            {
                c1 = bytes[i];
                c2 = bytes[i + 1];
                if ((0xC0 <= c1 && c1 <= 0xDF) && (0x80 <= c2 && c2 <= 0xBF))
                {
                    utf8 += 2;
                    i++;
                }
                else if (i < length - 2)
                {
                    c3 = bytes[i + 2];
                    if ((0xE0 <= c1 && c1 <= 0xEF) && (0x80 <= c2 && c2 <= 0xBF) &&
                        (0x80 <= c3 && c3 <= 0xBF))
                    {
                        utf8 += 3;
                        i += 2;
                    }

                }
            }
            // Each choice needs a strictly higher score than both rivals, so any tie at the top,
            // including all zeros, falls through to null.
            if (euc > sjis && euc > utf8)
                return Encoding.GetEncoding(51932);
            else if (sjis > euc && sjis > utf8)
                return Encoding.GetEncoding(932);
            else if (utf8 > euc && utf8 > sjis)
                return Encoding.UTF8;
            return null;
        }
    }
    
}
