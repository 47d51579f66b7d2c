/*
 * Shows a splash logo while the Main scene loads asynchronously, then fades it out and destroys
 * it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ZMainSplashDialog : MonoBehaviour {


	public Image logo;
	public Image bg;
	public GameObject rootObj;
	// Use this for initialization
	void Start () {
        // Kept across the scene switch so the splash stays visible until Main has loaded and the
        // fade-out ends.
        DontDestroyOnLoad(rootObj);

		logo.color = new Color(1, 1, 1, 0);
		StartCoroutine(LoadAsyncScene());
	}

	IEnumerator LoadAsyncScene()
	{
		// Timeline: the logo fades in from 0.7s to 1.2s, loading starts at 2s, and once it
		// completes the logo and background fade out over 0.5s.
		logo.DOFade(1, 0.5f).SetDelay(0.7f).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(2);

		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Main");
		// Wait until the asynchronous scene fully loads
		while (!asyncLoad.isDone)
		{
			yield return null;
		}

		logo.DOFade(0, 0.5f).SetEase(Ease.OutSine);
		bg.DOFade(0, 0.5f).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(0.5f);
        Destroy(rootObj);
	}

}
