using UnityEngine;
using System.Collections.Generic;

public class ZImageListManager : Singleton<ZImageListManager> {
	public static int ALL_IMAGE_INDEX = 0;

	public static int PAINTED_IMAGE_INDEX = 1;

	/// <summary>
	/// Slot 0 holds every image, slot 1 the painted ones.
	/// </summary>
	private ZImageLevelList[] mImageList = new ZImageLevelList[2];
	private ZUserData mUserData = null;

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
				// Find returns null for a painted id that is not in the table, and that null is
				// still added.
				paintedImageEntries.Add (imageEntries.Find (entry => entry.imageId == paintedImageIds [i]));
				i += 1;
			}
		}
		mImageList [ALL_IMAGE_INDEX] = new ZImageLevelList (imageEntries);
		mImageList [ALL_IMAGE_INDEX].IsCompletedImageList = false;
		mImageList [PAINTED_IMAGE_INDEX] = new ZImageLevelList (paintedImageEntries);
		mImageList [PAINTED_IMAGE_INDEX].IsCompletedImageList = true;
		return true;
	}

	public ZImageLevelList GetImageList (int index)
	{
		if (index < 0 || index >= mImageList.Length) {
			return null;
		}
		return mImageList [index];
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
		mImageList [PAINTED_IMAGE_INDEX].AddImageEntry (mImageList [ALL_IMAGE_INDEX].FindImageEntryById (imageId));
		GetEventComp ().Send (GameEvents.PaintedImageAdded.Create (imageId));
	}

}
