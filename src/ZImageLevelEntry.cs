/// <summary>
/// Image 中包含一个指向图片的属性
/// 和一个代表完成状态的 isCompleted
/// 
/// </summary>
public class ZImageLevelEntry : System.IComparable<ZImageLevelEntry>
{
	public int imageId = 0;
	public bool isCompleted = false;

	private ZTableImage.Entry _imageTblEntry = null;

	public ZImageLevelEntry (ZTableImage.Entry imageTblEntry, bool completed)
	{
		_imageTblEntry = imageTblEntry;
		imageId = imageTblEntry.Id;
		isCompleted = completed;
	}

	/// <summary>
	/// Sorts by the table's Order; a null counts as smaller, and equal orders compare as 0, so the
	/// stable sort keeps table order.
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

    /// <summary>
    /// PaidMode 1 is locked behind purchase unless the user bought or unlocked this image with a
    /// video.
    /// </summary>
    public bool IsNeedPurchaseToPlay
    {
        get
        {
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

	public bool IsNew {
		get {
			return false;
		}
	}

    public bool IsNeedShowPurchaseMark
    {
        get {
			return IsWatchVideoToPlay || IsNeedPurchaseToPlay;
        }
    }

    /// <summary>
    /// PaidMode 2 is locked behind a video under the same exemptions.
    /// </summary>
    public bool IsWatchVideoToPlay
    {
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

	public int Group {
		get {
			return _imageTblEntry.Group;
		}
	}

	private int GetPaidMode()
	{
		return _imageTblEntry.PaidMode;
	}

	public int GetOrder()
	{
		return _imageTblEntry.Order;
	}
    
	public ZTableImage.Entry imageTblEntry {
		get {
			return _imageTblEntry;
		}
	}

	/// <summary>
	/// The level file is named after the image id alone.
	/// </summary>
	public string PixelLevelFileName {
		get {
			return imageId.ToString();
		}
	}
}
