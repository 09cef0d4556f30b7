// Stand-in for the Unity engine's WWW: a real HTTP GET started on a background task when it is
// made. A coroutine that yields it waits until it is done; an unreachable address or a failed
// request sets error. Requests give up after 5 seconds.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IYieldWait
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		private readonly Task task;
		private string body;
		private string failure;

		public WWW(string url)
		{
			task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.GetAsync(url))
					{
						string content = await response.Content.ReadAsStringAsync();
						if (response.IsSuccessStatusCode)
							body = content;
						else
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					failure = e is TaskCanceledException ? "Request timeout" : e.Message;
				}
			});
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		// null while running and after a success.
		public string error
		{
			get { return isDone ? failure : null; }
		}

		public string text
		{
			get { return isDone && body != null ? body : ""; }
		}

		bool IYieldWait.keepWaiting
		{
			get { return !isDone; }
		}
	}
}
