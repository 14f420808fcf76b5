using UnityEngine;

/// <summary>
/// 雲の描画に使用するコンポーネント
/// </summary>
public class MenuWorldCloud : MonoBehaviour {

	//初期化
	void Awake () {
	}

	void Start()
	{
	}

	//アップデート
	void Update () {
	}
}
