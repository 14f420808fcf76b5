/*
 * Wraps a uint state that converts implicitly to and from uint; NULL (0) and USE (high bit) are
 * plain uint static values.
 */
using UnityEngine;

/// <summary>
/// ハンドリングのやり方が決めている的なもの
/// ※ boolだと正負で処理の分け方が難しそうなので、uintでやっている
/// </summary>
public struct HANDLE
{
    public static uint NULL = 0;
    private uint uState;

    public static uint USE = 0x80000000;
    public HANDLE(uint uValue)
    {
        uState = uValue;
    }
    public static implicit operator HANDLE(uint uValue)
    {
        return new HANDLE(uValue);
    }
    public static implicit operator uint(HANDLE handle)
    {
        return handle.uState;
    }
}
