// Stand-in for Unity's WWW and AssetBundle: WWW fetches the URL over HTTP for real (the setting WWW_BASE, when set,
// replaces the URL's scheme and host); the bundle is a zip archive whose entries are the assets.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		public float progress;
		public volatile bool isDone;
		public AssetBundle assetBundle;

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string root = Environment.GetEnvironmentVariable("WWW_BASE");
			WWW www = new WWW();
			Task.Run(() => www.Fetch(string.IsNullOrEmpty(root) ? url : root.TrimEnd('/') + new Uri(url).PathAndQuery));
			return www;
		}

		async Task Fetch(string url)
		{
			try
			{
				using HttpClient client = new HttpClient();
				using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
				response.EnsureSuccessStatusCode();
				long length = response.Content.Headers.ContentLength ?? 0;
				Stream stream = await response.Content.ReadAsStreamAsync();
				MemoryStream data = new MemoryStream();
				byte[] buffer = new byte[4096];
				for (int n; (n = await stream.ReadAsync(buffer)) > 0;)
				{
					data.Write(buffer, 0, n);
					if (length > 0) progress = (float)data.Length / length;
				}
				assetBundle = new AssetBundle(new ZipArchive(data));
			}
			catch (Exception) { }
			// This is set even when the fetch failed, with assetBundle left null. Unity's WWW
			// would also fill in error.
			isDone = true;
		}
	}

	public class AssetBundle : Object
	{
		ZipArchive archive;
		public AssetBundle(ZipArchive archive) { this.archive = archive; }

		public Object LoadAsset(string name)
		{
			foreach (ZipArchiveEntry entry in archive.Entries)
				if (Path.GetFileNameWithoutExtension(entry.Name) == name) return new Texture { name = name };
			return null;
		}
	}
}
