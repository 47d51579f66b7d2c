/*
 * Describes image list entries. An abstract base holds the type, id, completion flag and list
 * position, and two concrete entries answer ordering, payment, unlock and display questions for
 * imported and event images. Imported images are always free, unlocked and opened, and their order
 * comes from their id. Event images read their order, group and paid mode from a ZTableImage row
 * and check the user's purchase data for payment. They ask the shared festival event data whether
 * their list position is unlocked, counting down or opened, so their unlock answers depend on
 * assignIndex having set that position.
 */
using UnityEngine;

public abstract class ZImageListEntry
{
    protected ImageType _imageType;
    protected int _imageId;
    protected bool _isCompleted;
    protected int _imageIndex;
    public ImageType imageType { get { return _imageType; } }
    public int imageId { get { return _imageId; } }
    public bool isCompleted { get { return _isCompleted; } }
    /// <summary>
    /// Stores the entry's position in its list. Event entries compare this position with the
    /// festival unlock index, and it stays 0 until assigned.
    /// </summary>
    public void assignIndex(int idx)
    {
        _imageIndex = idx;
    }

    public abstract int GetOrder();
    public abstract bool IsNeedPurchaseToPlay { get; }
    public abstract bool IsWatchVideoToPlay { get; }
    public abstract int Group { get; }
    public abstract string EventName { get; }
    public abstract bool IsNeedShowPurchaseMark { get; }
    public abstract bool IsNew { get; }
    public abstract int PaidMode { get; }
    public abstract int ShowCount { get; }
    public abstract int CDTime { get; }
    public abstract bool UnLocked { get; }
    public abstract bool Opened { get; }
}

public class ZImageImportEntry : ZImageLevelEntry
{
    public ZImageImportEntry(int id, bool completed)
    {
        _imageId = id;
        _imageType = ImageType.IMPORT;
        _isCompleted = completed;
    }

    public override int GetOrder()
    {
        // Larger ids give smaller values: id 5 gives 29995 and id 10 gives 29990.
        return 30000 - _imageId;
    }

    public override bool IsNeedPurchaseToPlay { get { return false; } }
    public override bool IsWatchVideoToPlay { get { return false; } }

    public override string EventName { get { return string.Empty; } }

    public override bool IsNeedShowPurchaseMark
    {
        get
        {
            return false;
        }
    }
    public override int Group { get { return -1; } }
    public override bool IsNew { get { return false; } }
    public override int PaidMode { get { return 0; } }
    /// <summary>
    /// Reads the per-image display count from user data and returns 0 for ids that were never
    /// recorded.
    /// </summary>
    public override int ShowCount
    {
        get
        {
            var dic = Singleton<ZGameRuntime>.Instance.userData.ShowImageIdCountDic;
            if (dic.ContainsKey(_imageId)) return dic[_imageId];
            return 0;
        }
    }
    public override int CDTime { get { return 0; } }
    public override bool UnLocked
    {
        get { return true; }
    }
    public override bool Opened
    {
        get { return true; }
    }
}

public class ZImageEventEntry : ZImageLevelEntry
{
    ZUserFestivalEventData _festivalData;
    ZTableImage.Entry _imageTblEntry;

    public ZImageEventEntry(ZTableImage.Entry imageTblEntry, bool completed)
    {
        _imageTblEntry = imageTblEntry;
        _imageId = imageTblEntry.Id;
        _isCompleted = completed;
        _imageType = ImageType.EVENT;
        // Keeps a reference to the shared festival data from the runtime singleton, so every event
        // entry reads the same unlock progress.
        _festivalData = Singleton<ZGameRuntime>.Instance.userData.festivalEvent;
    }

    public override int GetOrder()
    {

        return imageTblEntry.Order;
    }


    public override bool IsNeedPurchaseToPlay
    {
        get
        {
            // A completed purchase or an unlocked video level removes the paywall whatever the
            // table's paid mode; otherwise mode 1 means the image must be bought.
            if (Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased) return false;
            if (Singleton<ZGameRuntime>.Instance.userData.IsVideoLevelUnlocked(imageId)) return false;
            return this.PaidMode == 1;
        }
    }


    public override bool IsWatchVideoToPlay
    {
        get
        {
            if (Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased) return false;
            if (Singleton<ZGameRuntime>.Instance.userData.IsVideoLevelUnlocked(imageId)) return false;
            // Mode 2 means watch-a-video. The same purchase and unlock checks come first, and a
            // mode can't be both 1 and 2, so at most one of the two flags is true.
            return this.PaidMode == 2;
        }
    }

    public override string EventName { get { return _imageTblEntry.Event; } }

    public override bool IsNeedShowPurchaseMark
    {
        get
        {
            return IsWatchVideoToPlay || IsNeedPurchaseToPlay;
        }
    }
    public override int Group { get { return _imageTblEntry.Group; } }
    public override bool IsNew { get { return _imageTblEntry.IsNew == 1; } }
    /// <summary>
    /// The paid mode comes from the table's Android column.
    /// </summary>
    public override int PaidMode { get { return _imageTblEntry.PaidModeAndroid; } }

    public ZTableImage.Entry imageTblEntry
    {
        get { return _imageTblEntry; }
    }

    public string PixelLevelFileName
    {
        get { return imageId.ToString(); }
    }

    public override int ShowCount
    {
        get
        {
            var dic = Singleton<ZGameRuntime>.Instance.userData.ShowImageIdCountDic;
            if (dic.ContainsKey(_imageId)) return dic[_imageId];
            return 0;
        }
    }
    public override int CDTime
    {
        get
        {
            // Only the entry at exactly the unlock index shows a countdown. With index 3, the
            // entry at position 3 gets the remaining duration and every other entry gets 0.
            if (_imageIndex == _festivalData.GetImageUnlockIndex())
            {
                return _festivalData.GetNextUnlockDuration();
            }
            return 0;
        }
    }
    public override bool UnLocked
    {
        get
        {
            // Positions below the index are unlocked. Once all images are unlocked the index is
            // int.MaxValue, so every position qualifies. Reading the index can also advance
            // unlocks and save user data.
            return _imageIndex < _festivalData.GetImageUnlockIndex();
        }
    }
    public override bool Opened
    {
        get
        {
            // The opened state is tracked per image id, not per list position.
            return _festivalData.IsImageOpened(_imageId);
        }
    }
}
