// Stand-in for the Unity engine: UnityEngine.WWW; really fetches http(s):// with HttpClient in the background and reads file://.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool finished;
		byte[] data = new byte[0];
		string failure;
		Texture2D decoded;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(() => Fetch(url));
		}

		public string url { get; private set; }
		public bool isDone { get { return finished; } }
		public string error { get { return finished ? failure : null; } }
		public byte[] bytes { get { return finished ? data : new byte[0]; } }
		public string text { get { return finished ? System.Text.Encoding.UTF8.GetString(data) : ""; } }

		/// <summary>
		/// This stub only sizes the texture from the PNG or JPEG header (8 by 8 if not found) and
		/// loads no pixels, unlike Unity, which decodes the image into it.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (decoded == null)
				{
					int w = 8, h = 8;
					ImageSize(bytes, ref w, ref h);
					decoded = new Texture2D(w, h);
				}
				return decoded;
			}
		}

		public override bool keepWaiting { get { return !finished; } }

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }

		/// <summary>
		/// This stub does nothing here, unlike Unity, where Dispose aborts the download.
		/// </summary>
		public void Dispose() { }

		async Task Fetch(string address)
		{
			try
			{
				if (address.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					var path = Uri.UnescapeDataString(address.Substring(5));
					while (path.StartsWith("//")) path = path.Substring(1);
					data = File.ReadAllBytes(path);
				}
				else
				{
					using (var response = await client.GetAsync(address))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			finished = true;
		}

		/// <summary>Reads the width and height of a PNG or JPEG picture.</summary>
		static void ImageSize(byte[] b, ref int w, ref int h)
		{
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return;
			}
			if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < b.Length && b[i] == 0xFF)
				{
					int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (b[i + 5] << 8) | b[i + 6];
						w = (b[i + 7] << 8) | b[i + 8];
						return;
					}
					i += 2 + len;
				}
			}
		}
	}
}
