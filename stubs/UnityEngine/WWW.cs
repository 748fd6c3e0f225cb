// Stand-in for the Unity engine: WWW over HttpClient (file:// reads the file). The request runs
// to its end, or to a short timeout, before the constructor returns, so a coroutine that yields
// it resumes on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

		byte[] body = new byte[0];
		string errorText;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://"))
				{
					body = File.ReadAllBytes(url.Substring("file://".Length));
					return;
				}
				HttpResponseMessage response = form == null
					? client.GetAsync(url).GetAwaiter().GetResult()
					: client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
				body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode)
					errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
			if (errorText != null)
				Debug.Log("WWW " + url + ": " + errorText);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		/// <summary>Null on success.</summary>
		public string error { get { return errorText; } }
		public byte[] bytes { get { return body; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(body); } }
	}
}
