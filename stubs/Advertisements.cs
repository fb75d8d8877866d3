// Stand-in for the Unity Ads service (UnityEngine.Advertisements). An ad service, not rebuilt: every
// placement is ready and Show answers at once with Advertisement.result (Finished unless a test sets it).
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public System.Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>
		/// The answer every Show gives. Only tests set it.
		/// </summary>
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady()
		{
			return true;
		}

		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Load(string placementId)
		{
			Debug.Log("Advertisement.Load " + placementId);
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advertisement.Show " + placementId + " -> " + result);
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(result);
			}
		}
	}
}
