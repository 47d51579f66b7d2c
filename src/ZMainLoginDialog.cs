/*
 * Login dialog with a loading node and a fill-style progress bar: Start empties the bar and shows
 * the loading node, then SetLoadingProgress moves the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using DG.Tweening;

public class ZMainLoginDialog : ZGameDialogBase
{
	public Image progressBar;
	public GameObject loadingNode;
	/// <summary>
	/// Writes p straight to fillAmount, which Unity clamps to 0–1; does nothing if no bar is
	/// assigned.
	/// </summary>
	public void SetLoadingProgress(float p)
	{
		if (progressBar != null)
		{
			progressBar.fillAmount = p;
		}
	}
    public void Start()
    {
        if (progressBar != null)
        {
            progressBar.fillAmount = 0;
        }
        if (loadingNode != null)
        {
            loadingNode.SetActive(true);
        }
    }
    void OnDestroy()
    {
        Debug.Log("destroy login dialog");
    }
}
