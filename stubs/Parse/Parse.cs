/*
 * Stand-in for the game's backend (the Parse SDK): users (sign-up, log-in, a taken name refused),
 * objects of any class, queries (WhereEqualTo, Or, Select, FindAsync), files and Facebook links.
 * Everything is kept in one JSON file in the data folder (parse.json). On first use it starts from
 * the server's tables that ship with the game's data: store, Dialogs and Algae, from the game's
 * Resources files store, tutorialDialogs and algae. Operations finish at once; their tasks'
 * continuations run as the caller's scheduler runs them. Queries fail while the device has no network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Standin;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			OtherCause = -1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			UsernameTaken = 202,
			AccountAlreadyLinked = 208
		}

		public ErrorCode Code { get; private set; }

		public ParseException(ErrorCode code, string message) : base(message) { Code = code; }
	}

	/// <summary>The backend's tables, read from and written to the data folder's parse.json.</summary>
	static class Store
	{
		/// <summary>Held while the file is read or written, since callbacks may run on other threads.</summary>
		public static readonly object Gate = new object();

		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "parse.json"); } }

		public static Dictionary<string, object> Load()
		{
			lock (Gate) return LoadFile();
		}

		static Dictionary<string, object> LoadFile()
		{
			if (File.Exists(FilePath)) return (Dictionary<string, object>)Codec.Decode(JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement);
			Dictionary<string, object> db = new Dictionary<string, object>();
			Dictionary<string, object> classes = new Dictionary<string, object>();
			db["classes"] = classes;
			foreach (KeyValuePair<string, string> table in new Dictionary<string, string> { { "store", "store" }, { "Dialogs", "tutorialDialogs" }, { "Algae", "algae" } })
			{
				UnityEngine.TextAsset asset = UnityEngine.Resources.Load(table.Value) as UnityEngine.TextAsset;
				List<object> rows = new List<object>();
				if (asset != null)
				{
					Dictionary<string, object> shipped = (Dictionary<string, object>)Codec.Decode(JsonDocument.Parse(asset.text).RootElement);
					foreach (Dictionary<string, object> row in (List<object>)shipped["results"])
					{
						row["objectId"] = NewId();
						rows.Add(row);
					}
				}
				classes[table.Key] = rows;
			}
			Save(db);
			return db;
		}

		public static void Save(Dictionary<string, object> db)
		{
			lock (Gate) File.WriteAllText(FilePath, JsonSerializer.Serialize(Codec.Encode(db), new JsonSerializerOptions { WriteIndented = true }));
		}

		public static List<object> Rows(Dictionary<string, object> db, string className)
		{
			Dictionary<string, object> classes = (Dictionary<string, object>)db["classes"];
			if (!classes.ContainsKey(className)) classes[className] = new List<object>();
			return (List<object>)classes[className];
		}

		public static string NewId()
		{
			const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			return new string(Enumerable.Range(0, 10).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
		}

		public static Dictionary<string, object> Find(Dictionary<string, object> db, string className, string objectId)
		{
			return Rows(db, className).Cast<Dictionary<string, object>>().FirstOrDefault(r => (string)r["objectId"] == objectId);
		}

		/// <summary>Writes the object's fields over its stored row, making the row when it is new.</summary>
		public static void Put(ParseObject o)
		{
			lock (Gate) PutLocked(o);
		}

		static void PutLocked(ParseObject o)
		{
			Dictionary<string, object> db = Load();
			Dictionary<string, object> row = o.ObjectId == null ? null : Find(db, o.ClassName, o.ObjectId);
			if (row == null)
			{
				if (o.ObjectId == null) o.ObjectId = NewId();
				row = new Dictionary<string, object> { { "objectId", o.ObjectId } };
				Rows(db, o.ClassName).Add(row);
			}
			foreach (KeyValuePair<string, object> field in o.fields) row[field.Key] = field.Value;
			Save(db);
		}
	}

	/// <summary>Turns stored JSON into field values and back: pointers to objects, files and dates carry a type tag.</summary>
	static class Codec
	{
		public static object Decode(JsonElement e)
		{
			return JsonValues.Of(e, true, Typed);
		}

		static object Typed(Dictionary<string, object> d)
		{
			object type;
			if (d.TryGetValue("__type", out type))
			{
				if ((string)type == "Pointer") return ParseObject.Pointer((string)d["className"], (string)d["objectId"]);
				if ((string)type == "File") return new ParseFile((string)d["name"], new Uri((string)d["url"]));
				if ((string)type == "Date") return DateTime.Parse((string)d["iso"]).ToUniversalTime();
			}
			return d;
		}

		public static object Encode(object v)
		{
			ParseObject o = v as ParseObject;
			if (o != null) return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", o.ClassName }, { "objectId", o.ObjectId } };
			ParseFile f = v as ParseFile;
			if (f != null) return new Dictionary<string, object> { { "__type", "File" }, { "name", f.Name }, { "url", f.Url.AbsoluteUri } };
			if (v is DateTime) return new Dictionary<string, object> { { "__type", "Date" }, { "iso", ((DateTime)v).ToUniversalTime().ToString("o") } };
			IDictionary dict = v as IDictionary;
			if (dict != null)
			{
				Dictionary<string, object> copy = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in dict) copy[(string)entry.Key] = Encode(entry.Value);
				return copy;
			}
			if (v is IList) return ((IList)v).Cast<object>().Select(Encode).ToList();
			return v;
		}

		/// <summary>A stored value as the type the caller asks for.</summary>
		public static T As<T>(object v)
		{
			if (v is T) return (T)v;
			if (v == null) return default(T);
			if (typeof(T) == typeof(Dictionary<string, object>) && v is IDictionary)
			{
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in (IDictionary)v) d[(string)entry.Key] = entry.Value;
				return (T)(object)d;
			}
			return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class ParseObject
	{
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public string ClassName { get; private set; }
		public string ObjectId { get; internal set; }

		public ParseObject(string className) { ClassName = className; }

		internal static ParseObject Pointer(string className, string objectId)
		{
			ParseObject o = className == "_User" ? new ParseUser() : new ParseObject(className);
			o.ObjectId = objectId;
			return o;
		}

		internal static ParseObject FromRow(string className, Dictionary<string, object> row, IEnumerable<string> only)
		{
			ParseObject o = Pointer(className, (string)row["objectId"]);
			foreach (KeyValuePair<string, object> field in row)
			{
				if (field.Key != "objectId" && (only == null || only.Contains(field.Key))) o.fields[field.Key] = field.Value;
			}
			return o;
		}

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public bool ContainsKey(string key) { return fields.ContainsKey(key); }

		public bool TryGetValue<T>(string key, out T result)
		{
			object v;
			if (fields.TryGetValue(key, out v))
			{
				result = Codec.As<T>(v);
				return true;
			}
			result = default(T);
			return false;
		}

		/// <summary>The field as the asked type; a missing field is an error, as on the server.</summary>
		public T Get<T>(string key)
		{
			if (!fields.ContainsKey(key)) throw new KeyNotFoundException("Key " + key + " not found in " + ClassName);
			return Codec.As<T>(fields[key]);
		}

		/// <summary>
		/// Saving gives the object only an ObjectId here, with no createdAt or updatedAt, unlike
		/// the Parse server, which sets both timestamps on each save.
		/// </summary>
		public virtual Task SaveAsync()
		{
			Store.Put(this);
			return Task.FromResult(true);
		}

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }
	}

	public class ParseUser : ParseObject
	{
		static ParseUser current;
		static string currentFolder;

		public ParseUser() : base("_User") { }

		public string Username
		{
			get { return fields.ContainsKey("username") ? (string)fields["username"] : null; }
			set { fields["username"] = value; }
		}

		public string Password
		{
			set { fields["password"] = Hash(value); }
		}

		static string Hash(string password)
		{
			return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));
		}

		/// <summary>The user signed in on this device (while the data folder stays the same).</summary>
		public static ParseUser CurrentUser
		{
			// The current user is held only in static memory here, so it is null after the app
			// restarts, unlike the Parse SDK, which keeps the signed-in user on disk between
			// launches.
			get { return currentFolder == UnityEngine.Application.persistentDataPath ? current : null; }
		}

		internal static void SetCurrent(ParseUser user)
		{
			currentFolder = UnityEngine.Application.persistentDataPath;
			current = user;
		}

		public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>("_User"); } }

		static IEnumerable<Dictionary<string, object>> Users() { return Store.Rows(Store.Load(), "_User").Cast<Dictionary<string, object>>(); }

		/// <summary>
		/// There is no check here for an empty username or password, unlike the Parse SDK, which
		/// throws InvalidOperationException before signing up such a user.
		/// </summary>
		public Task SignUpAsync()
		{
			if (Users().Any(u => (string)u["username"] == Username))
			{
				return Task.FromException(new ParseException(ParseException.ErrorCode.UsernameTaken, "username " + Username + " already taken"));
			}
			Store.Put(this);
			SetCurrent(this);
			return Task.FromResult(true);
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			Dictionary<string, object> row = Users().FirstOrDefault(u => (string)u["username"] == username && (string)u["password"] == Hash(password));
			if (row == null) return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters"));
			ParseUser user = (ParseUser)FromRow("_User", row, null);
			SetCurrent(user);
			return Task.FromResult(user);
		}

		internal static Dictionary<string, object> LinkedTo(string facebookId)
		{
			return Users().FirstOrDefault(u => FacebookId(u) == facebookId);
		}

		internal static string FacebookId(Dictionary<string, object> row)
		{
			object auth;
			if (!row.TryGetValue("authData", out auth)) return null;
			object fb;
			return ((Dictionary<string, object>)auth).TryGetValue("facebook", out fb) && fb != null ? (string)((Dictionary<string, object>)fb)["id"] : null;
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		readonly List<List<KeyValuePair<string, object>>> alternatives;
		readonly List<string> selected;

		internal ParseQuery(string className) : this(className, new List<List<KeyValuePair<string, object>>> { new List<KeyValuePair<string, object>>() }, null) { }

		ParseQuery(string className, List<List<KeyValuePair<string, object>>> alternatives, List<string> selected)
		{
			this.className = className;
			this.alternatives = alternatives;
			this.selected = selected;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return new ParseQuery<T>(className, alternatives.Select(a => a.Concat(new[] { new KeyValuePair<string, object>(key, value) }).ToList()).ToList(), selected);
		}

		/// <summary>Objects that match either query.</summary>
		public ParseQuery<T> Or(ParseQuery<T> other)
		{
			return new ParseQuery<T>(className, alternatives.Concat(other.alternatives).ToList(), selected);
		}

		public ParseQuery<T> Select(string key)
		{
			return new ParseQuery<T>(className, alternatives, (selected ?? new List<string>()).Concat(new[] { key }).ToList());
		}

		/// <summary>
		/// A stored list is compared as a whole value here, unlike the Parse server, where equality
		/// on an array field matches any array that holds the wanted value.
		/// </summary>
		static bool Same(object stored, object wanted)
		{
			if (stored == null || wanted == null) return stored == null && wanted == null;
			if (stored is string || wanted is string) return stored.ToString() == wanted.ToString();
			if (stored is bool || wanted is bool) return stored.Equals(wanted);
			return Convert.ToDouble(stored) == Convert.ToDouble(wanted);
		}

		/// <summary>
		/// Every matching row is returned here, with no limit, unlike the Parse server, which
		/// returns at most 100 results unless the query sets a limit.
		/// </summary>
		public Task<IEnumerable<T>> FindAsync()
		{
			if (!Device.Online) return Task.FromException<IEnumerable<T>>(new ParseException(ParseException.ErrorCode.ConnectionFailed, "the device has no network"));
			List<T> found = new List<T>();
			foreach (Dictionary<string, object> row in Store.Rows(Store.Load(), className).Cast<Dictionary<string, object>>())
			{
				bool match = alternatives.Any(a => a.All(c =>
				{
					object v;
					return row.TryGetValue(c.Key, out v) && Same(v, c.Value);
				}));
				if (match) found.Add((T)ParseObject.FromRow(className, row, selected));
			}
			return Task.FromResult<IEnumerable<T>>(found);
		}
	}

	public class ParseFile
	{
		readonly byte[] data;

		public string Name { get; private set; }
		public Uri Url { get; private set; }

		public ParseFile(string name, byte[] data)
		{
			Name = name;
			this.data = data;
		}

		internal ParseFile(string name, Uri url)
		{
			Name = name;
			Url = url;
		}

		/// <summary>
		/// The bytes are written to a local folder and Url becomes a file URI, unlike the Parse
		/// SDK, which uploads the file to the server and gets back an http URL.
		/// </summary>
		public Task SaveAsync()
		{
			string dir = Path.Combine(UnityEngine.Application.persistentDataPath, "parse-files");
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + "-" + Name);
			File.WriteAllBytes(path, data);
			Url = new Uri(path);
			return Task.FromResult(true);
		}
	}

	public static class ParseExtensions
	{
		public static Task SaveAllAsync<T>(this IEnumerable<T> objects) where T : ParseObject
		{
			foreach (T o in objects) Store.Put(o);
			return Task.FromResult(true);
		}
	}

	public static class ParseFacebookUtils
	{
		static Dictionary<string, object> AuthData(string userId, string accessToken, DateTime expiration)
		{
			return new Dictionary<string, object>
			{
				{ "facebook", new Dictionary<string, object> { { "id", userId }, { "access_token", accessToken }, { "expiration_date", expiration.ToUniversalTime().ToString("o") } } }
			};
		}

		/// <summary>Logs in the user linked to the Facebook account, making one when there is none.</summary>
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			Dictionary<string, object> row = ParseUser.LinkedTo(userId);
			ParseUser user;
			if (row != null) user = (ParseUser)ParseObject.FromRow("_User", row, null);
			else
			{
				user = new ParseUser { Username = Store.NewId() };
				user["authData"] = AuthData(userId, accessToken, expiration);
				Store.Put(user);
			}
			ParseUser.SetCurrent(user);
			return Task.FromResult(user);
		}

		public static bool IsLinked(ParseUser user)
		{
			if (user == null) return false;
			Dictionary<string, object> row = Store.Find(Store.Load(), "_User", user.ObjectId);
			return row != null && ParseUser.FacebookId(row) != null;
		}

		public static Task LinkAsync(ParseUser user, string userId, string accessToken, DateTime expiration)
		{
			Dictionary<string, object> other = ParseUser.LinkedTo(userId);
			if (other != null && (string)other["objectId"] != user.ObjectId)
			{
				return Task.FromException(new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "this Facebook account is already linked to another user"));
			}
			ParseObject change = ParseObject.Pointer("_User", user.ObjectId);
			change["authData"] = AuthData(userId, accessToken, expiration);
			Store.Put(change);
			return Task.FromResult(true);
		}

		public static Task UnlinkAsync(ParseUser user)
		{
			ParseObject change = ParseObject.Pointer("_User", user.ObjectId);
			change["authData"] = new Dictionary<string, object> { { "facebook", null } };
			Store.Put(change);
			return Task.FromResult(true);
		}
	}
}
