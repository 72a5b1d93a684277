/*
 * Plays a randomly chosen intro video full screen once DataManager and PrefabList are ready. It
 * logs start and stop tracking events, then loads the intro scene.
 */
using System;
using System.Collections;

using ConstructBotsUI;

using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public class PlayMovie : MonoBehaviour
{
    private UITexture _texture;

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        while (!DataManager.GetIsReady() || !ConstructBotsUI.PrefabList.IsReady)
        {
            yield return null;
        }
        
        _texture = gameObject.GetComponent<UITexture>();
        
        // The VideoData text is split on newline characters, one entry per line.
        string[] content = PrefabList.instance.VideoData.text.Split("\n"[0]);
        // The integer Random.Range excludes its upper bound, so with four lines the index is 0, 1
        // or 2.
        int rnd = UnityEngine.Random.Range(0, content.Length - 1);

        VideoData data = new VideoData(content[rnd]);

        yield return StartCoroutine(TrackAndPlayVideo(data.ResourcePath));
    }

    private IEnumerator TrackAndPlayVideo(string fileName)
    {
        float startTime = Time.realtimeSinceStartup;

        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_START, TrackingUtilWrapper.SECTION_INTRO_VIDEO, fileName);

        // CancelOnInput lets a tap end the movie early.
        Handheld.PlayFullScreenMovie (fileName, Color.black, FullScreenMovieControlMode.CancelOnInput);

        //handle cancel on input
        yield return new WaitForSeconds(1);

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        // Seconds elapsed since just before playback are sent as a string.
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_STOP, TrackingUtilWrapper.SECTION_INTRO_VIDEO, fileName, elapsedTime + string.Empty);

        SceneManager.Instance.ShowScene(SceneManager.Scene.Intro);
    }

    private static string StreamingAssetBaseURL {
        get {
            return ((Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer) ? 
                (Application.dataPath + "/StreamingAssets/") : ("file://" + Application.dataPath + "/StreamingAssets/"));
        }
    }
}
