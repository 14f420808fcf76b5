// Stand-in for Lobi REC's LobiRecBridge (Beltelio.Lobi.SDK): plain no-ops; no movie is ever recorded or posted.
namespace Beltelio.Lobi.SDK
{
	public static class LobiRecBridge
	{
		public static void RegisterMovieCreatedNotification(string gameObjectName, string callbackMethodName) { }

		public static void RegisterMovieCreatedErrorNotification(string gameObjectName, string callbackMethodName) { }

		public static void PresentLobiPost(string title, string postDescrition, long postScore, string postCategory, string postMetaJson) { }

		public static void PresentLobiPlay() { }
	}
}
