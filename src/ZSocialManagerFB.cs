/*
 * Wraps the Facebook SDK in callback methods that report an ActionResult: initialization, login
 * and logout, Graph API queries for the player's and friends' profiles, and app requests. Each
 * asynchronous result is turned into the plain ZSocial types, with empty data on failure, so
 * callbacks never receive null. Init must complete before the other calls.
 */
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;

using ZSocial;

public class ZSocialManagerFB : Singleton<ZSocialManagerFB>
{
	public bool IsInitialized { get; set; }

	public void Init (System.Action<bool> callback = null)
	{
		// Reset first so anyone polling the flag sees false until the SDK reports success.
		IsInitialized = false;

		if (!FB.IsInitialized) {
			// The second delegate runs when the SDK hides or shows the game, and it does nothing.
			FB.Init( ( ) => {
				if (FB.IsInitialized) {
					IsInitialized = true; ;
					FB.ActivateApp();
					if (callback != null)
						callback(true);
				} else {
					if (callback != null)
						callback(false);
					Debug.LogWarning("Failed to Initialize the Facebook SDK");
				}
			}, isGameShown => {
			});
		} else {
			// Already initialized: success is reported at once without calling Init again.
			IsInitialized = true;
			FB.ActivateApp();
			if (callback != null)
				callback(true);
		}
	}

	public bool IsLoggedIn ()
	{
		return FB.IsLoggedIn;
	}

	public void LogIn (System.Action<ActionResult, string> callback)
	{
		var perms = new List<string>(){"public_profile", "email", "user_friends"};
		FB.LogInWithReadPermissions(perms, result =>  {
			// Success is judged by the login state afterwards, so errors and cancellations both
			// report Cancel.
			if(FB.IsLoggedIn) {
				callback(ActionResult.Success, string.Empty);
			} else {
				Debug.LogWarning ("Failed to LogIn Facebook " + result.Error);
				callback(ActionResult.Cancel, "user canceled");
			}
		});
	}

	public void LogOut ()
	{
		FB.LogOut();
	}

	/// <summary>
	/// Follows the Graph nesting picture.data.url; anything missing or shaped differently yields an
	/// empty string.
	/// </summary>
	private string _GetPictureUrl (System.Collections.Generic.IDictionary<string, object> dict)
	{
		if (dict.ContainsKey ("picture")) {
			var picture = dict ["picture"] as Dictionary<string, object>;
			if (picture != null) {
				var data = picture ["data"] as Dictionary<string, object>;
				if (data != null && data.ContainsKey ("url")) {
					return data ["url"].ToString ();
				}
			}
		}

		return string.Empty;
	}

	public void FetchUserInfo (System.Action<ActionResult, UserInfo> callback)
	{
		// Of the requested fields, only id, name, link, gender, locale, email and the picture URL
		// are copied into the result.
		string query = string.Format ("id,name,first_name,last_name,link,gender,locale,email,location,picture.type(large)");
		var param = new Dictionary<string, string>{{"fields", query}};
		FB.API("/me", HttpMethod.GET, result => {
			if (string.IsNullOrEmpty(result.Error)) {
				IDictionary<string, object> resultDict = result.ResultDictionary;
				UserInfo ui = new UserInfo();
				if (resultDict.ContainsKey("id"))		ui.id = resultDict["id"].ToString();
				if (resultDict.ContainsKey("name"))		ui.name = resultDict["name"].ToString();
				if (resultDict.ContainsKey("link"))		ui.link = resultDict["link"].ToString();
				if (resultDict.ContainsKey("gender"))	ui.gender = resultDict["gender"].ToString();
				if (resultDict.ContainsKey("locale"))	ui.locale = resultDict["locale"].ToString();
				if (resultDict.ContainsKey("email"))	ui.email = resultDict["email"].ToString();
				ui.picture = _GetPictureUrl(resultDict);

				callback(ActionResult.Success, ui);
			} else {
				Debug.LogWarning ("Failed to FetchUserInfo " + result.Error);
				callback(ActionResult.Fail, new UserInfo());
			}
		}, param);
	}

	public void FetchFriendsInfo (System.Action<ActionResult, List<FriendsInfo>> callback, int? count = null)
	{
		string query = string.Format ("id,name,picture.type(large)");
		var param = new Dictionary<string, string>{{"fields", query}};
		// count becomes the Graph limit parameter; with null, no limit is sent.
		if (count.HasValue) param.Add("limit", count.Value.ToString());
		FB.API("/me/friends", HttpMethod.GET, result => {
			if (string.IsNullOrEmpty(result.Error)) {
				IDictionary<string, object> resultDict = result.ResultDictionary;
				if (resultDict.ContainsKey("data")) {
					var dataArry = resultDict["data"] as List<object>;
					List<FriendsInfo> listFbids = new List<FriendsInfo>();
					if (dataArry != null) {
						foreach(var item in dataArry) {
							var info = new FriendsInfo ();
							// List items that are not dictionaries are skipped, and a missing id
							// or name keeps the empty default.
							var dataDict = item as Dictionary<string, object>;
							if (dataDict != null) {
								if (dataDict.ContainsKey ("id")) {
									info.id = dataDict ["id"].ToString ();
								}
								if (dataDict.ContainsKey ("name")) {
									info.name = dataDict ["name"].ToString ();
								}
								info.picture = _GetPictureUrl (dataDict);
								listFbids.Add (info);
							}
						}
						callback(ActionResult.Success, listFbids);
						return;
					}
				}
			}
			// Reached on an error, a missing "data" key, or "data" that is not a list.
			Debug.LogWarning ("Failed to FetchUserInfo " + result.Error);
			callback(ActionResult.Fail, new List<FriendsInfo>());
		}, param);
	}

	public void SendMessageToFriends (string msg, string title, List<string> fbids, System.Action<ActionResult, List<string>> callback)
	{
		FB.AppRequest (
			message: msg,
			to: fbids,
			filters: null,
			excludeIds: null,
			maxRecipients: null,
			data: string.Empty,
			title: title,
			callback: result => {
				if (string.IsNullOrEmpty(result.Error)) {
					if (((IDictionary<string, object>)result.ResultDictionary).ContainsKey ("to")) {
						var listInvited = new List<string> ();
						var invitedTo = result.ResultDictionary ["to"];
						// The "to" value can be a comma-separated string or a list, so "11,22"
						// yields two IDs.
						if (invitedTo is string) {
							var strInvitedTo = invitedTo as string;
							foreach (var id in strInvitedTo.Split(',')) {
								listInvited.Add (id);
							}
						} else if (invitedTo is List<object>) {
							var arrayInvitedTo = invitedTo as List<object>;
							foreach (var id in arrayInvitedTo) {
								listInvited.Add (id.ToString());
							}
						}
						callback(ActionResult.Success, listInvited);
						return;
					}
				}
				// Without a "to" key the result is Fail, even when no error is reported.
				Debug.LogWarning ("Failed to Invite " + result.Error);
				callback(ActionResult.Fail, new List<string>());
		});
	}
}
