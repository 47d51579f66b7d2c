using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carousel page showing a random picture that can be unlocked by watching a reward video.
/// </summary>
public class ZFeatureVideoImage : ZFeatureViewItem
{
    public RawImage mIcon;

    private ZImageListEntry _videoEntry;
    
    public ZFeatureVideoImage() 
    {
        _type = FeatureType.VIDEO_IMAGE;
    }

    void Start()
    {
        GetEventComp().Listen<GameEvents.RefreshFeatureVideoImage>(evt =>
        {
            OnRefresh();
        });

        OnRefresh();
    }

    public void OnRefresh()
    {
        // A new random entry is chosen on every refresh, which also restarts the carousel timer.
        _videoEntry = ZImageListManager.Instance.RandomVideoFeatureEntry();
        if(_videoEntry != null)
        {
            ZPixelLevel level = ZPixelLevelManager.Instance.GetOrCreatePixelLevelById(_videoEntry.imageId);
            mIcon.texture = level.GetPreviewTexture();
        }
        else
        {
            Debug.LogError("Random video error!");
        }
        _featureWindow.ResetAutoScroll();
        
    }


	/// <summary>
	/// Raises the watch event.
	/// </summary>
	public void onWatch()
    {
        // _videoEntry is the entry chosen at the last refresh; when none was found, no video is asked for.
        if (_videoEntry == null)
        {
            return;
        }
        GetEventComp().Send(GameEvents.ZAdShowRewardVideoEvent.Create(false, ZAdLogic.ShowVideoReason.UNLOCK_IMAGE, _videoEntry.imageId));
    }
}
