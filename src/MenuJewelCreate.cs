using UnityEngine;

/// <summary>
/// ジュエル精錬
/// </summary>
public class MenuJewelCreate : MenuItemCreate {

	#region -- プロパティ --

	/// <summary>
	/// 工房CD
	/// </summary>
	/// <value>The factory_cd.</value>
	protected override uint factory_cd {
		get {
			return 2;
		}
	}

	#endregion
}
