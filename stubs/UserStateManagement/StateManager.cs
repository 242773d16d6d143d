// Stand-in for UserStateManagement.Standard: the client that posts a participant's local user
// state of an event (the dialogue items read and answered) to the state-management server. The
// app hands in its local store (IUserStateLocalDB), the server address and the key.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace UserStateManagement.Standard.Model
{
	/// <summary>The user state of one event: the ids of the dialogue items read and answered.</summary>
	public class StateEntity
	{
		public int EventId { get; set; }
		public List<int> ReadIds { get; set; } = new List<int>();
		public List<int> AnsweredIds { get; set; } = new List<int>();
		/// <summary>The server's time of the last change it stored, empty before the first post.</summary>
		public string LastModified { get; set; }
	}

	public class StateManagerParams
	{
		public IUserStateLocalDB LocalDB { get; }
		public string Url { get; }
		public string Key { get; }

		public StateManagerParams(IUserStateLocalDB localDB, string url, string key)
		{
			LocalDB = localDB;
			Url = url;
			Key = key;
		}
	}
}

namespace UserStateManagement.Standard.Interfaces
{
	/// <summary>The app's local store of the user state.</summary>
	public interface IUserStateLocalDB
	{
		StateEntity GetStateEntity(int eventId);
		void SetLastModified(int eventId, string lastModified);
	}

	public interface IUserStateManagement
	{
		Task PostStateEntityToServer(string authToken, int eventId);
	}
}

namespace UserStateManagement.Standard.Helpers
{
	public class StateManager : IUserStateManagement
	{
		static readonly HttpClient httpClient = new HttpClient();
		readonly StateManagerParams parameters;

		public StateManager(StateManagerParams parameters)
		{
			this.parameters = parameters;
		}

		/// <summary>
		/// Posts the event's local state as JSON to {url}api/UserState with the session token and
		/// the key as headers, and keeps the LastModified the server answers. A failed post is only
		/// logged: the next post sends the whole state again.
		/// </summary>
		public async Task PostStateEntityToServer(string authToken, int eventId)
		{
			try
			{
				var state = parameters.LocalDB.GetStateEntity(eventId);
				using (var request = new HttpRequestMessage(HttpMethod.Post, parameters.Url.TrimEnd('/') + "/api/UserState"))
				{
					request.Headers.Add("Authorization", authToken);
					request.Headers.Add("X-Api-Key", parameters.Key);
					request.Content = new StringContent(JsonConvert.SerializeObject(state), Encoding.UTF8, "application/json");
					using (var response = await httpClient.SendAsync(request))
					{
						response.EnsureSuccessStatusCode();
						var stored = JsonConvert.DeserializeObject<StateEntity>(await response.Content.ReadAsStringAsync());
						parameters.LocalDB.SetLastModified(eventId, stored.LastModified);
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("PostStateEntityToServer failed: " + ex.Message);
			}
		}
	}
}
