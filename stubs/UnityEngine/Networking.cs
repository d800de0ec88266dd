// A plain stand-in of Unity's UnityWebRequest (Unity itself is not rebuilt): it makes the request
// for real, over http(s) or from a file URL, and is done by the time SendWebRequest returns.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		private static HttpClient client = new HttpClient();
		private string url;

		/// <summary>
		/// Null on success, else why the address gave nothing.
		/// </summary>
		public string error { get; private set; }

		public DownloadHandler downloadHandler { get; } = new DownloadHandler();

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest { url = uri };
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			try
			{
				var uri = new Uri(url);
				downloadHandler.data = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				error = e.Message;
			}

			return new UnityWebRequestAsyncOperation();
		}
	}

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}
}
