using UnityEngine;

public class UtilVector3  {

	/// <summary>
	/// 指定した角度分だけ、位置を回転させたときの値を返す
	/// </summary>
	/// <param name="position">回転元</param>
	/// <param name="center">回転の中心</param>
	/// <param name="angle">回転角度</param>
	/// <returns></returns>
	public static Vector3 RotateAround ( Vector3 position, Vector3 center, float angle )
	{
		Vector3 retVal;

		// 引数座標を移動
		retVal = position - center;

		// 座標を回転
		retVal = Quaternion.Euler ( 0.0f, angle, 0.0f ) * retVal;

		// 座標を戻す
		retVal = retVal + center;

		return retVal;
	}

}
