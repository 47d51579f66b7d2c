/*
 * Wraps a list of image entries, keeping the caller's List itself, so changes here show through
 * any other holder of it. Entries are looked up by id or index, new ones go to the front, and
 * ReorderSimilarImages pulls pictures of the same group up behind a given one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZImageLevelList
{
	public ZImageLevelList (List<ZImageLevelEntry> imageEntries)
	{
		mImageLevelEntries = imageEntries;
	}

	public bool IsCompletedImageList { get; set; }

	public int Count {
		get {
			return mImageLevelEntries.Count;
		}
	}

	private List<ZImageLevelEntry> mImageLevelEntries = null;

	public List<ZImageLevelEntry> ImageListEntries {
		get {
			return mImageLevelEntries;
		}
	}

	public ZImageLevelEntry GetItemDataByIndex (int idx)
	{
		return mImageLevelEntries [idx];
	}

	public bool HasImageEntryById (int imageId)
	{
		ZImageLevelEntry existEntry = FindImageEntryById (imageId);
		return existEntry != null;
	}

	public ZImageLevelEntry FindImageEntryById (int imageId)
	{
		// Returns the first entry with that id, or null when none has it.
		return mImageLevelEntries.Find (e => e.imageId == imageId);
	}

	public bool AddImageEntry (ZImageLevelEntry entry)
	{
		if (entry == null) {
			return false;
		}
		// New entries go to the front; a null entry is refused and false returned.
		mImageLevelEntries.Insert (0, entry);
		return true;
	}

	private List<int> CollectImageIdxByGroupId (int groupId)
	{
		var idxList = new List<int> ();
		for (int i = 0; i < mImageLevelEntries.Count; i++) {
			if (mImageLevelEntries [i].Group == groupId) {
				idxList.Add (i);
			}
		}
		return idxList;
	}

	public void Dump ()
	{
		// Prints the ids comma-separated, for example "ImageIds: 3, 7, 12".
		string idsStr = "ImageIds: ";
		for (int i = 0; i < mImageLevelEntries.Count; i++) {
			if (i == (mImageLevelEntries.Count - 1)) {
				idsStr += mImageLevelEntries [i].imageId.ToString ();
			} else {
				idsStr += mImageLevelEntries [i].imageId.ToString () + ", ";
			}
		}
		Debug.Log (idsStr);
	}

	/// <summary>
	/// Example: index 2, count 2, group members after it at 5, 7 and 9, shuffled to 9, 5: the entry
	/// at 9 swaps into 3, then the one from 5 into 4, and 2 is returned. With no later member of
	/// the group it returns 0.
	/// </summary>
	public int ReorderSimilarImages (int index, int count)
	{
		ZImageLevelEntry entry = GetItemDataByIndex (index); 
		List<int> similarList = CollectImageIdxByGroupId (entry.Group);
		similarList = similarList.FindAll (sameGroupImageIdx => { 
			return sameGroupImageIdx > index; 
		});
		if (similarList.Count <= 0) {
			return 0;
		}
		similarList.Shuffle ();
		// Earlier swaps move entries, so each similar entry is looked up where it is now.
		List<ZImageLevelEntry> similarEntries = similarList.ConvertAll (i => mImageLevelEntries [i]);
		int shuffledCount = Mathf.Min (count, similarList.Count);
		int swapedCnt = 0;
		for (int i = 0; i < shuffledCount; i++) {
			int swapTargetIndex = index + i + 1;
			if (swapTargetIndex >= mImageLevelEntries.Count) {
				break;
			}
			int similarIndex = mImageLevelEntries.IndexOf (similarEntries [i]);
			ZImageLevelEntry tmp = mImageLevelEntries [swapTargetIndex];
			mImageLevelEntries [swapTargetIndex] = mImageLevelEntries [similarIndex];
			mImageLevelEntries [similarIndex] = tmp;
			swapedCnt ++;
		}
		return swapedCnt;
	}
}
