// Stand-in for the AppsFlyer Unity SDK (AppsFlyerSDK). The analytics service is not rebuilt here:
// an in-app event is logged.
using System.Collections.Generic;
using System.Linq;

namespace AppsFlyerSDK
{
	public static class AppsFlyer
	{
		public static void sendEvent (string eventName, Dictionary<string, string> eventValues)
		{
			UnityEngine.Debug.Log ("APPSFLYER STAND-IN: event " + eventName + " {" + string.Join (", ", eventValues.Select (v => v.Key + "=" + v.Value)) + "}");
		}
	}
}
