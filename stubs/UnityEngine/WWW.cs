// Engine stand-in: WWW, reading file:// URLs and local paths only; a relative one is the content server's.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private readonly string _url;
		private readonly byte[] _bytes;
		private Texture2D _texture;

		public WWW(string url)
		{
			if (!url.Contains("://") && !Path.IsPathRooted(url))
				url = EngineSettings.ContentServer.TrimEnd('/') + "/" + url;
			_url = url;
			string path = url.StartsWith("file://", StringComparison.Ordinal) ? new Uri(url).LocalPath : url.Contains("://") ? null : url;
			if (path == null)
				error = "WWW: only file:// URLs and local paths can be read: " + url;
			else if (!File.Exists(path))
				error = "WWW: not found: " + url;
			else
				_bytes = File.ReadAllBytes(path);
		}

		public string url { get { return _url; } }

		/// <summary>
		/// Always true, as the constructor reads the file at once; Unity's WWW downloads
		/// asynchronously and reports false until it finishes.
		/// </summary>
		public bool isDone { get { return true; } }

		public string error { get; private set; }

		public byte[] bytes { get { return _bytes; } }

		public string text { get { return _bytes == null ? "" : Encoding.UTF8.GetString(_bytes); } }

		public Texture2D texture
		{
			get
			{
				if (_texture == null && _bytes != null)
					_texture = new Texture2D(2, 2) { name = Path.GetFileName(_url) };
				return _texture;
			}
		}

		public void Dispose()
		{
		}
	}
}
