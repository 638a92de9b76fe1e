// Stand-in for the Facebook SDK (sign-in service): a local user signs in; photo posts are written under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Facebook;
using GameServerStandIn;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public string Error { get; private set; }
	public Texture2D Texture { get; private set; }

	public FBResult(string error = null, Texture2D texture = null)
	{
		Error = error;
		Texture = texture;
	}
}

public static class FB
{
	public const string LocalUserId = "local-user";

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }

	// Folder under persistentDataPath where "me/photos" posts are written.
	public static string PostsFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "FacebookPosts"); }
	}

	/// <summary>
	/// In this stub, Init marks the SDK ready and calls onInitComplete at once, before returning,
	/// and never calls onHideUnity. The real SDK finishes init asynchronously.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		IsInitialized = true;
		FbDebug.Log("FB.Init done");
		if (onInitComplete != null) onInitComplete();
	}

	/// <summary>
	/// In this stub, Login always succeeds as the fixed LocalUserId with no dialog. In the real SDK
	/// the user signs in and may cancel.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback = null)
	{
		if (!IsInitialized) {
			Answer(callback, new FBResult("FB.Init has not been called"));
			return;
		}
		IsLoggedIn = true;
		UserId = LocalUserId;
		FbDebug.Log("FB.Login: signed in as " + UserId + " (scope " + scope + ")");
		Answer(callback, new FBResult());
	}

	/// <summary>
	/// Nothing reaches the Graph API here: only picture GETs and me/photos POSTs are answered, and
	/// callbacks run before API returns.
	/// </summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, WWWForm formData = null)
	{
		FbDebug.Log("FB.API " + method + " " + query);
		string path = query.Split('?')[0].Trim('/');
		if (!IsLoggedIn) {
			Answer(callback, new FBResult("Not logged in"));
		} else if (method == HttpMethod.GET && path.EndsWith("/picture")) {
			Answer(callback, Picture(query));
		} else if (method == HttpMethod.POST && path == "me/photos" && formData != null) {
			Answer(callback, PostPhoto(formData));
		} else {
			Answer(callback, new FBResult("Unknown query: " + method + " " + query));
		}
	}

	static void Answer(FacebookDelegate callback, FBResult result)
	{
		if (result.Error != null) FbDebug.Error(result.Error);
		if (callback != null) callback(result);
	}

	// A blank picture of the size the query asks for.
	static FBResult Picture(string query)
	{
		Dictionary<string, string> q = new Dictionary<string, string>();
		int mark = query.IndexOf('?');
		if (mark >= 0) FormParser.ParseUrlEncoded(query.Substring(mark + 1), q);
		int width = q.ContainsKey("width") ? int.Parse(q["width"]) : 50;
		int height = q.ContainsKey("height") ? int.Parse(q["height"]) : 50;
		return new FBResult(null, new Texture2D(width, height));
	}

	// Writes the posted message and image as post_N.txt and post_N.png; a folder that cannot be made answers an error.
	static FBResult PostPhoto(WWWForm form)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		string contentType;
		form.headers.TryGetValue("Content-Type", out contentType);
		FormParser.Parse(contentType, form.data, fields, files);

		try {
			Directory.CreateDirectory(PostsFolder);
		} catch (IOException e) {
			return new FBResult("The photo could not be posted: " + e.Message);
		}
		int n = 1;
		while (File.Exists(Path.Combine(PostsFolder, "post_" + n + ".txt"))) n++;
		string baseName = Path.Combine(PostsFolder, "post_" + n);
		string message;
		fields.TryGetValue("message", out message);
		File.WriteAllText(baseName + ".txt", message ?? "");
		foreach (byte[] image in files.Values) {
			File.WriteAllBytes(baseName + ".png", image);
			break;
		}
		FbDebug.Log("FB: photo posted to " + baseName);
		return new FBResult();
	}
}

public static class FbDebug
{
	public static void Log(string message)
	{
		Debug.Log("[FB] " + message);
	}

	public static void Error(string message)
	{
		Debug.LogError("[FB] " + message);
	}
}

public static class Util
{
	public static string GetPictureURL(string facebookId, int width, int height)
	{
		return "/" + facebookId + "/picture?width=" + width + "&height=" + height;
	}
}
