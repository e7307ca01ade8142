// Engine stand-in (replaces UnityEngine.RemoteSettings, Unity's remote configuration): no settings ever arrive, so every key reads its default and Updated never fires.
namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();

		// Raised when new settings arrive from the service; with no service it is never raised.
		public static event UpdatedEventHandler Updated;

		// No remote values are held, so the default passed in is the value of every key.
		public static string GetString(string key, string defaultValue)
		{
			return defaultValue;
		}
	}
}
