/*
 * Game logic for the social login state. It caches the user's id, name and picture in PlayerPrefs,
 * publishes user info, login state and friends as properties on its event component, and reacts to
 * send-message and logout events. registerEvents must run first, because it creates the fields and
 * loads the cache. Later logins and fetches go through ZSocialManagerFB asynchronously, and each
 * success or reset saves the cache and notifies the affected properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZSocialLogicBase : ZLogicBase
{
	protected ZSocial.UserInfo 						_socialInfo;
	protected List<ZSocial.FriendsInfo> 			_friends;
	private bool									_friendsPropDefined;

	public ZSocialLogicBase()
	{
	}
	
	private void _LoadCacheInfo()
	{
		_socialInfo.id = PlayerPrefs.GetString("social.id", string.Empty);
		_socialInfo.name = PlayerPrefs.GetString("social.name", string.Empty);
		_socialInfo.picture = PlayerPrefs.GetString("social.pic", string.Empty);
	}

	private void _SaveCacheInfo()
	{
		PlayerPrefs.SetString("social.id", _socialInfo.id);
		PlayerPrefs.SetString("social.name", _socialInfo.name);
		PlayerPrefs.SetString("social.pic", _socialInfo.picture);
	}
	
	/// <summary>
	/// Reads only the cached id, so the result holds across launches until a logout or failed login
	/// overwrites the cache with a fresh UserInfo.
	/// </summary>
	public bool IsOldUser()
	{
		string socialid = PlayerPrefs.GetString("social.id", string.Empty);
		return (!string.IsNullOrEmpty(socialid));
	}

	public bool IsLoggedIn()
	{
		return Singleton<ZSocialManagerFB>.Instance.IsLoggedIn();
	}
	
	public bool IsInitialized()
	{
		return Singleton<ZSocialManagerFB>.Instance.IsInitialized;
	}
	
	protected override void registerEvents ()
	{
		_socialInfo = new ZSocial.UserInfo();
		_friends = new List<ZSocial.FriendsInfo>();
		_friendsPropDefined = false;
		
		_LoadCacheInfo();

		ZGameEventComponent gameEC = GetEventComp();
		// Each delegate reads _socialInfo and the login state when it is called, not when it is
		// defined.
		gameEC.DefineProperty<SocialProps.UserInfo>( delegate() { return SocialProps.UserInfo.Create(_socialInfo); } );
		gameEC.DefineProperty<SocialProps.IsLoggedIn>( delegate() { return SocialProps.IsLoggedIn.Create(Singleton<ZSocialManagerFB>.Instance.IsLoggedIn()); } );
		
		gameEC.Listen<GameEvents.SocialSendMessage>( delegate(GameEvents.SocialSendMessage evt) {
			_SendMessageToFriends(evt);
		} );

		gameEC.Listen<GameEvents.SocialLogout>( delegate (GameEvents.SocialLogout evt){
			Debug.Log("social: logout");
			Singleton<ZSocialManagerFB>.Instance.LogOut();
			_socialInfo = new ZSocial.UserInfo();
			_SaveCacheInfo();
			GetEventComp().NotifyProperty<SocialProps.IsLoggedIn>();
			GetEventComp().NotifyProperty<SocialProps.UserInfo>();
		} );
		
		// If a session is already active at startup, the profile is refreshed without a callback
		// so the cache catches up.
		if (Singleton<ZSocialManagerFB>.Instance.IsLoggedIn()) {
			_FetchUserInfo(null);
		}
	}

	protected virtual void StartLogin(System.Action<bool> callback)
	{
		// Marks the app as leaving for login before the login flow can pause it, and clears the
		// mark in the callback whatever the result.
		ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_FBLOGIN);
		Singleton<ZSocialManagerFB>.Instance.LogIn(delegate(ZSocial.ActionResult result, string resp) {
			ZAdLogic.ClearLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_FBLOGIN);
			if (result == ZSocial.ActionResult.Success) {
				_FetchUserInfo(callback);
			}
			else {
				if (callback != null) callback(false);
				_socialInfo = new ZSocial.UserInfo();
				_SaveCacheInfo();
				GetEventComp().NotifyProperty<SocialProps.IsLoggedIn>();
				GetEventComp().NotifyProperty<SocialProps.UserInfo>();
			}
			GetEventComp().NotifyProperty<SocialProps.IsLoggedIn>();
		} );
	}

	private void _SendMessageToFriends(GameEvents.SocialSendMessage evt)
	{
		string title = evt.title;
		// Titles of 40 or more characters are replaced by the fixed text.
		if (title.Length >= 40) {
			title = "App Request";
		}
		
		ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_FBLOGIN);
		Singleton<ZSocialManagerFB>.Instance.SendMessageToFriends(
			evt.msg, title, evt.uids,
			delegate (ZSocial.ActionResult arg1, List<string> arg2) {
				ZAdLogic.ClearLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_FBLOGIN);
	            // The caller receives only the string list, not the action result.
	            if (evt.callback != null) evt.callback(arg2);
		    }
		);
	}

	private void _FetchUserInfo(System.Action<bool> callback)
	{
		Singleton<ZSocialManagerFB>.Instance.FetchUserInfo( delegate (ZSocial.ActionResult ret, ZSocial.UserInfo userInfo) {
			if (ret == ZSocial.ActionResult.Success) {
				// The fetched info replaces the cache before notification, so listeners reading
				// UserInfo get the new profile.
				_socialInfo = userInfo;
				_SaveCacheInfo();
				GetEventComp().NotifyProperty<SocialProps.UserInfo>();
				if (callback != null) callback(true);
			}
			else {
				if (callback != null) callback(false);
			}
		} );
	}

	protected void FetchFriendsInfos()
	{
		// The friends property is defined once, on the first call, even when the user is not
		// logged in, so it can be read as an empty list before any fetch.
		if (!_friendsPropDefined) {
			_friendsPropDefined = true;
			GetEventComp().DefineProperty<SocialProps.Friends>(delegate() { return SocialProps.Friends.Create(_friends); } );
		}

		if (!Singleton<ZSocialManagerFB>.Instance.IsLoggedIn()) {
			return;
		}

		Singleton<ZSocialManagerFB>.Instance.FetchFriendsInfo( delegate (ZSocial.ActionResult ret , List<ZSocial.FriendsInfo> flist) {
			if (ret == ZSocial.ActionResult.Success) {
				// A failed fetch leaves the previous list in place and sends no notification.
				_friends = flist;
				GetEventComp().NotifyProperty<SocialProps.Friends>();
			}
		} );
	}
}
