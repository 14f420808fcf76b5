/*
 * API result codes: Success is 0, and the three failures run 100 to 102.
 */
namespace Beltelio.Lobi.SDK
{
	public enum APIStatusCode
	{
		Success,
		NetworkError = 100,
		ResponseError = 101,
		FatalError = 102
	}
}
