using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ZImageListManager : Singleton<ZImageListManager> {
	public static int ALL_IMAGE_INDEX = 0;

	public static int PAINTED_IMAGE_INDEX = 1;

	/// <summary>
	/// Slot 0 holds the main list (every image but the events'), slot 1 the painted ones.
	/// </summary>
	private ZImageLevelList[] mImageList = new ZImageLevelList[2];
	/// <summary>
	/// Every image row, event pictures included; the painted list finds its entries here.
	/// </summary>
	private ZImageLevelList mTableImageList = null;
	private ZUserData mUserData = null;
	/// <summary>
	/// Menu state per page (MenuState or a group id) and the page's list filtered by it.
	/// </summary>
	private int[] mPageMenuState = new int[2];
	private ZImageLevelList[] mShownList = new ZImageLevelList[2];
	private Dictionary<string, ZImageLevelList> mEventLists = new Dictionary<string, ZImageLevelList>();

	/// <summary>
	/// Builds the image lists from the image table and the user data.
	/// </summary>
	/// <returns>
	/// false if an argument is null.
	/// </returns>
	/// <param name='imageTbl'></param>
	/// <param name='userData'></param>
	public bool Init (ZTableImage imageTbl, ZUserData userData)
	{
		if (imageTbl == null || userData == null) {
			return false;
		}
		mUserData = userData;
		var imageTableEntries = imageTbl.entries;

		var paintedPixIds = userData.GetPaintedImageIds ();
		var imageEntries = new List<ZImageLevelEntry> ();
		var paintedImageEntries = new List<ZImageLevelEntry> ();

		foreach (var imageTableEntry in imageTableEntries) {
			var completed = userData.IsPaintedImage (imageTableEntry.Id);
			var entry = new ZImageLevelEntry (imageTableEntry, completed);
			imageEntries.Add (entry);
		}
		// Sorted stably by Order so entries with equal Order keep table order.
		imageEntries.SortStable ();

		var paintedImageIds = userData.GetPaintedImageIds ();
		{
			int i = 0;
			while (i < paintedImageIds.Length) {
				// Find returns null for a painted id that is not in the table: an imported picture
				// gets its own entry, any other such null is still added.
				var found = imageEntries.Find (entry => entry.imageId == paintedImageIds [i]);
				paintedImageEntries.Add (found != null || paintedImageIds [i] < Singleton<ZPixelLevelManager>.Instance.GetImportIdByIndex (0) ? found : new ZImageImportEntry (paintedImageIds [i], false));
				i += 1;
			}
		}
		mTableImageList = new ZImageLevelList (imageEntries);
		// An event's pictures are reached only through the event, with its lock and video rules.
		mImageList [ALL_IMAGE_INDEX] = new ZImageLevelList (imageEntries.FindAll (entry => string.IsNullOrEmpty (entry.imageTblEntry.Event)));
		mImageList [ALL_IMAGE_INDEX].IsCompletedImageList = false;
		mImageList [PAINTED_IMAGE_INDEX] = new ZImageLevelList (paintedImageEntries);
		mImageList [PAINTED_IMAGE_INDEX].IsCompletedImageList = true;
		// The main page starts with the tag saved by its menu; the filtered lists are rebuilt.
		mPageMenuState [ALL_IMAGE_INDEX] = PlayerPrefs.GetInt (ZMainListViewPageMain.MAIN_MENU_STATE_PREFS_KEY, 0);
		mShownList = new ZImageLevelList[2];
		return true;
	}

	public ZImageLevelList GetImageList (int index)
	{
		if (index < 0 || index >= mImageList.Length) {
			return null;
		}
		if (mPageMenuState [index] == (int)MenuState.ALL) {
			return mImageList [index];
		}
		if (mShownList [index] == null) {
			int state = mPageMenuState [index];
			mShownList [index] = new ZImageLevelList (mImageList [index].ImageListEntries.FindAll (e => IsInMenuState (e, state)));
			mShownList [index].IsCompletedImageList = mImageList [index].IsCompletedImageList;
		}
		return mShownList [index];
	}

	/// <summary>
	/// COMPLETED keeps finished pictures, MINE imported ones, any other state the pictures of
	/// that group.
	/// </summary>
	private bool IsInMenuState (ZImageLevelEntry entry, int state)
	{
		if (entry == null) {
			return false;
		}
		if (state == (int)MenuState.COMPLETED) {
			return mUserData.IsImageFinished (entry.imageId);
		}
		if (state == (int)MenuState.MINE) {
			return entry.imageType == ImageType.IMPORT;
		}
		return entry.Group == state;
	}

	public void SetPageMenuState (int page, int state)
	{
		mPageMenuState [page] = state;
		mShownList [page] = null;
	}

	/// <summary>
	/// The group title text id of a menu state.
	/// </summary>
	public string GetTagMenuNmae (int state)
	{
		var group = ZTableManager.Instance.GetGroupByID (state);
		return group != null ? group.Title : string.Empty;
	}

	/// <summary>
	/// The Resources path of a menu state's group icon.
	/// </summary>
	public string GetTagMenuImageNmae (int state)
	{
		var group = ZTableManager.Instance.GetGroupByID (state);
		return group != null ? group.Icon : string.Empty;
	}

	/// <summary>
	/// The pictures of a holiday event, whose image rows name picSource in their event column,
	/// in table order; built once per source.
	/// </summary>
	public ZImageLevelList GetImageEventList (string picSource)
	{
		ZImageLevelList list;
		if (mEventLists.TryGetValue (picSource, out list)) {
			return list;
		}
		var entries = new List<ZImageLevelEntry> ();
		foreach (var imageTableEntry in ZTableManager.Instance.GetImage ().entries) {
			if (imageTableEntry.Event == picSource) {
				entries.Add (new ZImageEventEntry (imageTableEntry, mUserData.IsPaintedImage (imageTableEntry.Id)));
			}
		}
		entries = entries.OrderBy (e => e.GetOrder ()).ToList ();
		for (int i = 0; i < entries.Count; i++) {
			entries [i].assignIndex (i);
		}
		list = new ZImageLevelList (entries);
		mEventLists [picSource] = list;
		return list;
	}

	/// <summary>
	/// Pictures that a reward video unlocks and that are still locked.
	/// </summary>
	private List<ZImageLevelEntry> GetVideoFeatureEntries ()
	{
		return mImageList [ALL_IMAGE_INDEX].ImageListEntries.FindAll (e => e.IsWatchVideoToPlay);
	}

	public bool HasVideoFeatureLevel ()
	{
		return GetVideoFeatureEntries ().Count > 0;
	}

	public ZImageListEntry RandomVideoFeatureEntry ()
	{
		var entries = GetVideoFeatureEntries ();
		if (entries.Count == 0) {
			return null;
		}
		return entries [Random.Range (0, entries.Count)];
	}

	/// <summary>
	/// Puts a newly imported picture, whose id is new, at the top of the painted list.
	/// </summary>
	public void LoadNewImportedImage (int imageId)
	{
		mImageList [PAINTED_IMAGE_INDEX].AddImageEntry (new ZImageImportEntry (imageId, false));
		mShownList [PAINTED_IMAGE_INDEX] = null;
	}

	/// <summary>
	/// Saves the painted state first; if the id is already listed nothing else happens, so no
	/// repeat event is sent.
	/// </summary>
	public void UpdatePaintedImage (int imageId)
	{
		mUserData.SetPaintedImage (imageId);
		if (mImageList [PAINTED_IMAGE_INDEX].HasImageEntryById (imageId)) {
			return;
		}
		// AddImageEntry ignores null, so an id not in the table is saved but never listed and
		// still raises the event.
		mImageList [PAINTED_IMAGE_INDEX].AddImageEntry (mTableImageList.FindImageEntryById (imageId));
		mShownList [PAINTED_IMAGE_INDEX] = null;
		GetEventComp ().Send (GameEvents.PaintedImageAdded.Create (imageId));
	}

}
