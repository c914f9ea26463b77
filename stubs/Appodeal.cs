// Stand-in of the Appodeal ad service: an ad is always loaded; showing one logs it and counts it.
using UnityEngine;

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public static int shown;

		public static bool isLoaded(int adTypes) => true;

		public static bool show(int adTypes)
		{
			shown++;
			Debug.Log("Appodeal: ad shown");
			return true;
		}
	}
}
