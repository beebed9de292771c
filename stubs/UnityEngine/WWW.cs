// Stand-in for Unity's WWW, asset bundles, Caching and the Android Java bridge: there is no network and no Android here.
using System;

namespace UnityEngine
{
	public class WWW
	{
		public WWW(string url) { }
		/// <summary>
		/// Never null here; Unity gives null on success.
		/// </summary>
		public string error => "no network";
		public string text => "";
		public AssetBundle assetBundle => null;
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
	}

	public class AssetBundle : Object { }

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version) => false;
	}

	public class AndroidJavaObject : IDisposable
	{
		public T Call<T>(string methodName, params object[] args) => default;
		public T Get<T>(string fieldName) => default;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
		public T GetStatic<T>(string fieldName) => default;
	}
}
