/*
 * Sends a string as the body of an HTTP POST with Unity's web request API and reports the outcome
 * through a callback. The constructor stores the URL, body and callback. DoRequest does nothing
 * until iterated, typically by StartCoroutine, and then yields until the request finishes.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Collections;

public class ZNetworkHttpRequest
{
    private Action<bool, string> OnRequestResult;

    private string mUrl;
    private string mParam;

    public ZNetworkHttpRequest(string url, string param, Action<bool, string> onRequestResult)
    {
        mUrl = url;
        mParam = param;
        OnRequestResult = onRequestResult;
    }

    private UnityWebRequest CreateUnityWebRequest(string url, string param)
    {
        UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
        // The whole param string becomes the body as UTF-8 bytes, and a null param makes GetBytes
        // throw.
        byte[] bodyRaw = Encoding.UTF8.GetBytes(param);
        UploadHandlerRaw uploadHandlerRaw = new UploadHandlerRaw(bodyRaw);
        uploadHandlerRaw.contentType = "application/json; charset=UTF-8";
        www.uploadHandler = uploadHandlerRaw;
        // The buffer handler keeps the response so downloadHandler.text can be read after
        // completion.
        www.downloadHandler = new DownloadHandlerBuffer();

        return www;
    }

    public IEnumerator DoRequest()
    {
        // The using declaration disposes the request when the coroutine ends.
        using var www = CreateUnityWebRequest(mUrl, mParam);

        yield return www.Send();

        // A transport failure or an HTTP error status both take this path.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("Failed to fetch server response" + www.error);
            if(OnRequestResult != null)
            {
                OnRequestResult.Invoke(false, www.error);
            }
        }
        else
        {
            // The response is logged only when a callback is set.
            if(OnRequestResult != null)
            {
                Debug.Log("Web request returned with content: " + www.downloadHandler.text);
                OnRequestResult.Invoke(true, www.downloadHandler.text);
            }
        }
    }
}
