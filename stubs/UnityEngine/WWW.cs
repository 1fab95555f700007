// Stand-in for the engine's WWW and WWWForm: a form POST over HttpClient, waited for by coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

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
		static readonly HttpClient client = new HttpClient();
		readonly Task request;

		public string text { get; private set; }
		public string error { get; private set; }

		public bool isDone
		{
			get { return request.IsCompleted; }
		}

		public WWW(string url, WWWForm form)
		{
			text = "";
			request = Post(url, form);
		}

		async Task Post(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}
}
