// Stand-in for the Oculus Store (Oculus.Platform): an app-store check that answers "not entitled".
// Only a test's own call (Entitlements.entitled, internal to the tests) switches it to entitled.
namespace Oculus.Platform
{
	public static class Core
	{
		internal static bool initialized;
		public static bool IsInitialized() { return initialized; }
		public static void AsyncInitialize(string appId) { initialized = true; }
	}

	public static class Entitlements
	{
		internal static bool entitled;
		public static Request IsUserEntitledToApplication() { return new Request { message = new Message { IsError = !entitled } }; }
	}

	public class Message
	{
		public delegate void Callback(Message message);
		public bool IsError { get; internal set; }
	}

	public class Request
	{
		internal Message message;
		public void OnComplete(Message.Callback callback) { callback(message); }
	}
}
