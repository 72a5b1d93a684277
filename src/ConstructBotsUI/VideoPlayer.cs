/*
 * Plays a file full screen through Handheld.PlayFullScreenMovie and reports start and stop to
 * OnVideoEvent subscribers and to tracking calls. The first instance to run Start becomes the
 * static instance, and later ones log and stay unregistered. OnDestroy clears the static reference
 * only when it points at itself. PlayVideo starts its coroutine by name, so StopVideo can stop it
 * by that same name.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI
{
	[RequireComponent(typeof(AudioSource))]
	public class VideoPlayer : MonoBehaviour
	{
		public enum VideoEvents { Start, Stop};
		public delegate void VideoPlayerHandler(VideoPlayer vp, VideoEvents ev);
		public event VideoPlayerHandler OnVideoEvent;
		
		private static VideoPlayer _instance;
		public static VideoPlayer instance { get { return _instance; } }
		private UITexture _texture;

		void Start ()
		{
			print("gameobject: " + this.gameObject);
			if (_instance == null)
			{
				_texture = this.gameObject.GetComponent<UITexture>();
				_instance = this;
				print("start... texture: " + _texture);
			}
			else
			{
				print("instance already exists...");
			}
		}

		public void PlayVideo(string resourcePath) { StartCoroutine("TrackAndPlayVideo", resourcePath); }
		/// <summary>
		/// Stop is dispatched even if no coroutine was running, and stopping early skips the
		/// coroutine's own stop tracking.
		/// </summary>
		public void StopVideo() { StopCoroutine("TrackAndPlayVideo"); dispatchEvent(VideoEvents.Stop); }

		public void OnDestroy()
		{
			StopAllCoroutines();
			if (_instance == this)
			{
				_instance = null;
			}
		}

		private IEnumerator TrackAndPlayVideo(string fileName) {
			float startTime = Time.realtimeSinceStartup;
			string locale = LocalePlugin.LocaleWrapper.GetLocaleCode();
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_START, TrackingUtilWrapper.SECTION_VIDEO_GALLERY, fileName, string.Empty);

			dispatchEvent(VideoEvents.Start);
			Handheld.PlayFullScreenMovie(fileName, Color.black, FullScreenMovieControlMode.CancelOnInput);
			// Elapsed time is measured from the real-time clock and includes this one-second wait
			// after the movie call returns.
			yield return new WaitForSeconds(1.0f);
			float elapsedTime = Time.realtimeSinceStartup - startTime;
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_STOP, TrackingUtilWrapper.SECTION_VIDEO_GALLERY, fileName, elapsedTime.ToString());
			dispatchEvent(VideoEvents.Stop);
		}
		
		private static string StreamingAssetBaseURL
		{
			get
			{
				if (UnityEngine.Application.platform == RuntimePlatform.WindowsWebPlayer || UnityEngine.Application.platform == RuntimePlatform.OSXWebPlayer )
				{
					return Application.dataPath + "/StreamingAssets/";
				}
				else { return "file://"+ Application.dataPath + "/StreamingAssets/"; }
			}
		}

		public void dispatchEvent(VideoEvents ev){
			// The null check skips dispatch when nothing is subscribed.
			if(OnVideoEvent != null){ OnVideoEvent(this, ev); }		
		}
	}
}
