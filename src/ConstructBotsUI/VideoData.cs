/*
 * Builds a video entry from a JSON object string, reading its id, nameKey, image and video fields.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI
{
	public class VideoData
	{
		public string VideoID;
		public string NameKey;
		public string ImagePath;
		public string ResourcePath;
		
		public VideoData(string json)
		{
			Debug.Log("json=" + json);
			Hashtable map = MiniJSON.JsonDecode(json) as Hashtable;
			this.VideoID = map["id"] as string;
			// For example, nameKey "intro" gives "VideoGallery.intro".
			this.NameKey = "VideoGallery." + map["nameKey"];
			this.ImagePath = map["image"] as string;

			string ext = string.Empty;
			ext = ".mp4";
			// For example, video "clips/a" becomes "clips/a.mp4".
			this.ResourcePath = (map["video"] as string) + ext;
		}
	}
}
