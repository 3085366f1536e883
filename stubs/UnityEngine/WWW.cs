// Stand-in for UnityEngine: WWW (a real HTTP POST in the background) and WWWForm.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	public class WWW : IDisposable
	{
		/// <summary>
		/// A request fails after 30 seconds, and error then holds the exception message, while
		/// Unity's WWW has no timeout.
		/// </summary>
		static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		CancellationTokenSource stop = new CancellationTokenSource();
		volatile bool done;
		string failure, body = "";

		public WWW(string url, WWWForm form)
		{
			Task.Run(async () =>
			{
				try
				{
					using var r = await http.PostAsync(url, new FormUrlEncodedContent(form.fields), stop.Token);
					body = await r.Content.ReadAsStringAsync(stop.Token);
					if (!r.IsSuccessStatusCode) failure = $"{(int)r.StatusCode} {r.ReasonPhrase}";
				}
				catch (Exception e) { failure = e.Message; }
				done = true;
			});
		}

		public bool isDone => done;
		public string error => done ? failure : null;
		public string text => done ? body : "";

		public void Dispose() => stop.Cancel();
	}
}
