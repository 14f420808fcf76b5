/// <summary>
/// Enemy controller whose SetActions override only runs the base action setup.
/// </summary>
public class BEActionCtr_en_0900001 : BEActionCtrl
{
	//init関数より仮想関数を呼び出しています。
	//必要に応じてオーバーライドしてアクションを設定してください。
	protected override void SetActions()
	{
		base.SetActions();
	}
}
