/*
 * Captures the screen to a PNG in the app's persistent data folder and, outside the editor, hands
 * it to an Android send intent together with the mensaje text. ButtonShare starts the
 * ShareScreenshot coroutine only while isProcessing is false. The coroutine hides three GuiJojulja
 * buttons, runs a fade, reads the frame, and shows the buttons again at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using System;
using System.IO;

public class ShareJojulja : Singleton<ShareJojulja>
{

    private bool isProcessing = false;

    public Image buttonShare;

    public string mensaje;

    public FadingJojulja fadeJojulja;

    public void ButtonShare()
    {
		print ("buttonShare");
        if (isProcessing == false)
        {
            StartCoroutine(ShareScreenshot());
        }

    }

    public IEnumerator ShareScreenshot()
    {
        Singleton<GuiJojulja>.Instance.HideTrayBtn();
        Singleton<GuiJojulja>.Instance.HideBackBtn();
        Singleton<GuiJojulja>.Instance.HideDecoBottomTrayBtn();

        fadeJojulja.FadeToClearFromWhite();
        // It waits the fade's LerpTime and then for the end of the frame, so ReadPixels reads a
        // fully rendered frame that no longer shows the hidden buttons.
        yield return new WaitForSeconds(fadeJojulja.LerpTime);
        isProcessing = true;
        // wait for graphics to render
        yield return new WaitForEndOfFrame();

        // create the texture
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);

        // put buffer into texture
        screenTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();

        // save our image
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        // The file name is the local time to the second, so two captures in the same second write
        // the same path, and the later one overwrites the earlier.
        File.WriteAllBytes(destination, dataToSave);

        // block to open the file and share it
        if (!Application.isEditor)
        {
            // Builds an ACTION_SEND intent through JNI, with the file URI as EXTRA_STREAM, mensaje
            // as EXTRA_TEXT and a fixed subject, and starts it from Unity's current activity; of
            // the two setType calls, the last value, image/jpeg, is the one the intent keeps.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), string.Empty + mensaje);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }

        isProcessing = false;

        Singleton<GuiJojulja>.Instance.ShowBackBtn();
        Singleton<GuiJojulja>.Instance.ShowTrayBtn();
        Singleton<GuiJojulja>.Instance.ShowDecoBottomTrayBtn(); 
    }
}
