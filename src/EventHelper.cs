namespace JALVETRO
{
	/// <summary>
	/// Reports scene changes to analytics.
	/// </summary>
	public class EventHelper
	{
		public static void sendEventByScene(string sceneName)
		{
			PluginManager.Instance.analyticsPlugin.LogEvent(sceneName.ToLower());
		}
	}
}
