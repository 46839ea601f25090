// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): a sign-in service that logs in the one
// identity kept in facebook.json in Application.persistentDataPath
//   {"id":"...","name":"...","friends":[{"id":"...","name":"..."}]}
// (made with a local id, the name "Facebook User" and no friends when absent), answers the Graph API
// requests about that identity and its friends from that file, and answers an app request with the
// recipients it was given. Callbacks are called at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
	}

	public interface IResult
	{
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }

		string RawResult { get; }

		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
		IEnumerable<string> To { get; }
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		/// The user grants what is asked: the identity of facebook.json is logged in with those permissions.
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var user = Identity.Load();
			var granted = (permissions ?? Enumerable.Empty<string>()).ToList();
			if (AccessToken.CurrentAccessToken != null)
				granted = AccessToken.CurrentAccessToken.Permissions.Union(granted).ToList();
			AccessToken.CurrentAccessToken = new AccessToken("local-" + user.Id, user.Id, granted);

			var raw = Json.Serialize(new Dictionary<string, object>
			{
				{ "user_id", user.Id },
				{ "access_token", AccessToken.CurrentAccessToken.TokenString },
				{ "granted_permissions", string.Join(",", granted) },
			});
			if (callback != null)
				callback(new Result(raw, null));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// Answers "/me", "/{id}" (the user or a friend) and "/me/friends", "/me/invitable_friends" (all the
		/// friends on one page), with id, name and picture.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var result = IsLoggedIn ? Graph(query) : new Result(null, "An active access token must be used to query information about the current user.");
			if (callback != null)
				callback(result);
		}

		static Result Graph(string query)
		{
			var path = query.Split('?')[0].Trim('/').Split('/');
			var user = Identity.Load();
			var node = path[0] == "me" || path[0] == user.Id ? user : user.Friends.FirstOrDefault(f => f.Id == path[0]);
			if (node == null || path.Length > 2)
				return new Result(null, "Unsupported get request.");
			if (path.Length == 1)
				return new Result(Json.Serialize(Node(node)), null);
			if (node != user || (path[1] != "friends" && path[1] != "invitable_friends"))
				return new Result(null, "Unsupported get request.");

			var answer = new Dictionary<string, object> { { "data", user.Friends.Select(Node).ToList<object>() } };
			if (user.Friends.Count > 0)
			{
				answer["paging"] = new Dictionary<string, object>
				{
					{ "cursors", new Dictionary<string, object> { { "before", user.Friends.First().Id }, { "after", user.Friends.Last().Id } } },
				};
			}
			return new Result(Json.Serialize(answer), null);
		}

		// A friend's picture is the one kept beside facebook.json (facebook/ID.png; none: a blank one), never fetched from the internet
		static Dictionary<string, object> Node(Identity who)
		{
			return new Dictionary<string, object>
			{
				{ "id", who.Id },
				{ "name", who.Name },
				{ "picture", new Dictionary<string, object>
					{
						{ "data", new Dictionary<string, object> { { "url", new Uri(Path.Combine(Application.persistentDataPath, "facebook", who.Id + ".png")).AbsoluteUri } } },
					}
				},
			};
		}

		/// The app request reaches the recipients it names.
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			var recipients = (to ?? Enumerable.Empty<string>()).ToList();
			var raw = Json.Serialize(new Dictionary<string, object>
			{
				{ "request", DateTime.UtcNow.Ticks.ToString() },
				{ "to", string.Join(",", recipients) },
			});
			if (callback != null)
				callback(new Result(raw, null) { To = recipients });
		}

		class Result : ILoginResult, IGraphResult, IAppRequestResult
		{
			public Result(string raw, string error)
			{
				RawResult = raw;
				Error = error;
				if (raw != null)
					ResultDictionary = Json.Deserialize(raw) as IDictionary<string, object>;
			}

			public string Error { get; private set; }

			public IDictionary<string, object> ResultDictionary { get; private set; }

			public string RawResult { get; private set; }

			public bool Cancelled
			{
				get { return false; }
			}

			public IEnumerable<string> To { get; set; }
		}

		/// The identity kept in facebook.json, and its friends.
		class Identity
		{
			public string Id;
			public string Name;
			public List<Identity> Friends = new List<Identity>();

			static string FilePath
			{
				get { return Path.Combine(Application.persistentDataPath, "facebook.json"); }
			}

			public static Identity Load()
			{
				var file = FilePath;
				if (File.Exists(file))
				{
					var json = Json.Deserialize(File.ReadAllText(file)) as IDictionary<string, object>;
					var user = From(json);
					object friends;
					if (json.TryGetValue("friends", out friends) && friends is List<object>)
						user.Friends = ((List<object>)friends).Select(f => From(f as IDictionary<string, object>)).ToList();
					return user;
				}

				var random = new System.Random();
				var created = new Identity { Id = "fb" + random.Next(100000000, 999999999), Name = "Facebook User" };
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, Json.Serialize(new Dictionary<string, object>
				{
					{ "id", created.Id },
					{ "name", created.Name },
					{ "friends", new List<object>() },
				}));
				return created;
			}

			static Identity From(IDictionary<string, object> json)
			{
				return new Identity { Id = json["id"].ToString(), Name = json["name"].ToString() };
			}
		}
	}
}
