/// <summary>
/// Enemy controller that keeps all of BEActionCtrl's action setup unchanged.
/// </summary>
public class BEActionCtr_en_5000001 : BEActionCtrl
{
}
