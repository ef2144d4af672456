using UnityEngine;
using System;
using System.Collections.Generic;

namespace Priralin
{
/// <summary>
/// Facebook front end: forwards calls to the backend for the platform, and turns the messages the
/// backend sends back (through Messaging) into calls of the delegates below.
/// </summary>
public static class Facebook
{
	public delegate void ResultDelegate(string message);
	public delegate void NewFriendsRecommendedDelegate(string[] friendIds, string[] alreadyRecommendedIds);

	public static ResultDelegate reauthorizeWithPublishPermissionsSucceeded;
	public static ResultDelegate reauthorizeWithPublishPermissionsFailed;
	public static ResultDelegate imageSharingComplete;
	public static NewFriendsRecommendedDelegate newFriendsRecommendedDelegate;

	// ids of every friend a request was ever sent to, ';'-separated
	const string recommendedKey = "Priralin.Facebook.RecommendedFriends";

	static FacebookPlugin plugin;

	static FacebookPlugin GetPlugin()
	{
		if(plugin == null)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				plugin = new FacebookPlugin_iOS();
			}
			else
			{
				plugin = new FacebookPlugin_Editor();
			}
		}
		return plugin;
	}

	public static void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI)
	{
		GetPlugin().OpenActiveSessionWithReadPermissions(permissions, showLoginUI);
	}

	public static bool IsSessionOpen()
	{
		return GetPlugin().IsSessionOpen();
	}

	public static void SendRequest(string message, string friendList)
	{
		GetPlugin().SendRequest(message, friendList);
	}

	public static void ShareImage(string imagePath, string message, string url)
	{
		GetPlugin().ShareImage(imagePath, message, url);
	}

	public static void ReauthorizeWithPublishPermissions(string permissions)
	{
		GetPlugin().ReauthorizeWithPublishPermissions(permissions);
	}

	/// <summary>
	/// Message: the request dialog closed, e.g. "fbconnect://success?request=1&to%5B0%5D=2&to%5B1%5D=3".
	/// Each "to[n]" id is new, or already recommended when a request reached it before.
	/// </summary>
	static void DialogCompleteWithUrl(string url)
	{
		List<string> recommended = new List<string>(PersistentData.GetString(recommendedKey, string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
		List<string> newIds = new List<string>();
		List<string> oldIds = new List<string>();

		int query = url.IndexOf('?');
		if(query >= 0)
		{
			foreach(string pair in url.Substring(query + 1).Split('&'))
			{
				string[] keyValue = pair.Split('=');
				if(keyValue.Length == 2 && Uri.UnescapeDataString(keyValue[0]).StartsWith("to["))
				{
					if(recommended.Contains(keyValue[1]))
					{
						oldIds.Add(keyValue[1]);
					}
					else
					{
						newIds.Add(keyValue[1]);
						recommended.Add(keyValue[1]);
					}
				}
			}
		}

		PersistentData.SetString(recommendedKey, string.Join(";", recommended.ToArray()));

		if(newFriendsRecommendedDelegate != null)
		{
			newFriendsRecommendedDelegate(newIds.ToArray(), oldIds.ToArray());
		}
	}

	/// <summary>
	/// Message: publish permission was granted.
	/// </summary>
	static void ReauthorizeWithPublishPermissionsSucceeded(string message)
	{
		if(reauthorizeWithPublishPermissionsSucceeded != null)
		{
			reauthorizeWithPublishPermissionsSucceeded(message);
		}
	}

	/// <summary>
	/// Message: publish permission was refused.
	/// </summary>
	static void ReauthorizeWithPublishPermissionsFailed(string message)
	{
		if(reauthorizeWithPublishPermissionsFailed != null)
		{
			reauthorizeWithPublishPermissionsFailed(message);
		}
	}

	/// <summary>
	/// Message: the share dialog closed; "Native_Dialog_Success" or "Just_Publish" when posted.
	/// </summary>
	static void ImageSharingComplete(string message)
	{
		if(imageSharingComplete != null)
		{
			imageSharingComplete(message);
		}
	}
}
}
