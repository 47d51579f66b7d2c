/*
 * Plain data types that the social code hands to callers: an action outcome, plus user and friend
 * profiles.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ZSocial
{
	/// <summary>
	/// All of the Facebook wrapper's callbacks receive one of these.
	/// </summary>
	public enum ActionResult
	{
		Success,
		Cancel,
		Fail,
	}

	public class UserInfo
	{
		private string _id;
		private string _name;
		private string _link;
		private string _gender;
		private string _locale;
		private string _email;
		private string _picture;

		/// <summary>
		/// Every field starts empty and each setter ignores null, so the getters never return null.
		/// </summary>
		public UserInfo()
		{
			this._id = string.Empty;
			this._name = string.Empty;
			this._link = string.Empty;
			this._gender = string.Empty;
			this._locale = string.Empty;
			this._email = string.Empty;
			this._picture = string.Empty;
		}

		public string id { get { return this._id; } set { if (value != null) this._id = value; } }
		public string name {
			get { return this._name;}
			set {
				if (value != null) {
						// A name of 15 or more characters keeps its first 12 plus "...": a
						// 20-character name becomes 15 characters, while a 14-character name is
						// kept whole.
						if (value.Length >= 15) {
								this._name = value.Substring (0, 12) + "...";
						} else {
								this._name = value;
						}
				}
			}
		}
		public string link { get { return this._link; } set { if (value != null) this._link = value; } }
		public string gender { get { return this._gender; } set { if (value != null) this._gender = value; } }
		public string locale { get { return this._locale; } set { if (value != null) this._locale = value; } }
		public string email { get { return this._email; } set { if (value != null) this._email = value; } }
		public string picture { get { return this._picture; } set { if (value != null) this._picture = value; } }
	}

	public class FriendsInfo
	{
		private string _id;
		private string _name;
		private string _picture;

		public FriendsInfo()
		{
			this._id = string.Empty;
			this._name = string.Empty;
			this._picture = string.Empty;
		}

		public string id { get { return this._id; } set { if (value != null) this._id = value; } }
		/// <summary>
		/// Same rules as UserInfo: null is ignored, and names of 15 or more characters are cut to
		/// 12 plus "...".
		/// </summary>
		public string name {
			get { return this._name;}
			set {
				if (value == null) {
						return;
				}
				if (value.Length >= 15) {
						this._name = value.Substring (0, 12) + "...";
				} else {
						this._name = value;
				}
			}
		}
		public string picture { get { return this._picture; } set { if (value != null) this._picture = value; } }
	}
}
