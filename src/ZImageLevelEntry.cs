/// <summary>
/// Image 中包含一个指向图片的属性
/// 和一个代表完成状态的 isCompleted
/// 
/// </summary>
public class ZImageLevelEntry : ZImageListEntry, System.IComparable<ZImageLevelEntry>
{
	/// <summary>
	/// The image table row behind this entry; the protected constructor leaves it null, so every
	/// member reading it needs a table-backed entry.
	/// </summary>
	private ZTableImage.Entry _imageTblEntry = null;

	/// <summary>
	/// For the event and import entries, which keep their own data.
	/// </summary>
	protected ZImageLevelEntry ()
	{
	}

	public ZImageLevelEntry (ZTableImage.Entry imageTblEntry, bool completed)
	{
		_imageTblEntry = imageTblEntry;
		_imageId = imageTblEntry.Id;
		_isCompleted = completed;
	}

	/// <summary>
	/// Sorts ascending by the table's Order; a null other sorts first, and equal orders compare as
	/// 0.
	/// </summary>
	public int CompareTo(ZImageLevelEntry that)
	{
        if (that == null) {
            return 1;
        }
        if (_imageTblEntry.Order > that._imageTblEntry.Order) {
            return 1;
        }
        if (_imageTblEntry.Order < that._imageTblEntry.Order) {
            return -1;
        }
        return 0;
    }

    public override bool IsNeedPurchaseToPlay
    {
        get
        {
            // A purchase or a video unlock makes the picture free; otherwise PaidMode 1 means it
            // must be bought.
            if (Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased)
            {
                return false;
            }
            if (Singleton<ZGameRuntime>.Instance.userData.IsVideoLevelUnlocked(imageId)) {
                return false;
            }
            return GetPaidMode() == 1;
        }
    }

	public override bool IsNew {
		get {
			// The table marks a new picture with 1; any other value is not new.
			return _imageTblEntry.IsNew == 1;
		}
	}

    public override bool IsNeedShowPurchaseMark
    {
        get {
			// True when either lock applies, so a picture whose PaidMode is neither 1 nor 2 shows
			// no mark.
			return IsWatchVideoToPlay || IsNeedPurchaseToPlay;
        }
    }

    public override bool IsWatchVideoToPlay
    {
        // Same overrides as IsNeedPurchaseToPlay, but PaidMode 2 means a video unlocks it, so at
        // most one of the two is true.
        get {
            if (Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased)
            {
                return false;
            }
            if (Singleton<ZGameRuntime>.Instance.userData.IsVideoLevelUnlocked(imageId))
            {
                return false;
            }
			return GetPaidMode() == 2;
		}
	}

	public override int Group {
		get {
			return _imageTblEntry.Group;
		}
	}

	private int GetPaidMode()
	{
		return _imageTblEntry.PaidMode;
	}

	public override int GetOrder()
	{
		return _imageTblEntry.Order;
	}
    
	public ZTableImage.Entry imageTblEntry {
		get {
			return _imageTblEntry;
		}
	}

	public override string EventName { get { return string.Empty; } }
	public override int PaidMode { get { return GetPaidMode(); } }
	/// <summary>
	/// Missing ids count as zero shows.
	/// </summary>
	public override int ShowCount
	{
		get
		{
			var dic = Singleton<ZGameRuntime>.Instance.userData.ShowImageIdCountDic;
			if (dic.ContainsKey(imageId)) return dic[imageId];
			return 0;
		}
	}
	public override int CDTime { get { return 0; } }
	public override bool UnLocked { get { return true; } }
	public override bool Opened { get { return true; } }

	public string PixelLevelFileName {
		get {
			// The picture's id in decimal, so id 42 gives "42".
			return imageId.ToString();
		}
	}
}
