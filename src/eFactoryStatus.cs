/// <summary>
/// Factory status with two values: None 0 and Reconstruction 1.
/// </summary>
public enum eFactoryStatus
{
	None,
	Reconstruction
}
