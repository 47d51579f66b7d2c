/*
 * Dialog offering a reward video for one level: Init fills the preview and text, and OnWatch
 * requests the video for that level id, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZMainVideoDialog : ZGameDialogBase
{

    public RawImage preview;
	public Text desc;
	
    public int levelId;

    public void Init(ZPixelLevel level, string tid)
    {
		// Int32.Parse throws FormatException if LevelId is not a plain integer.
		levelId = System.Int32.Parse(level.LevelId);
        desc.text = GameUtils.Localization(tid);
        preview.texture = level.GetTextureForVideo();
		// Point filtering keeps pixels sharp when the preview is scaled.
		preview.texture.filterMode = FilterMode.Point;
    }

    public void OnWatch()
    {
		GetEventComp().Send(GameEvents.ZAdShowRewardVideoEvent.Create(false, levelId));
        OnClose();
    }
}
