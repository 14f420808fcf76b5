using UnityEngine;

/// <summary>
/// 王国背景
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuKingdomBackground")]
public class MenuKingdomBackground : MonoBehaviour
{
}
