/*
 * Plain data for a part pack. From an id such as 12 it derives the keys PartPackName.12,
 * PartPackImage.12 and PartPackLevel.12, and it stores a locked flag.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class PartPackData
	{
		public string PartPackID;
		public string Level;
		public string NameKey;
		public string resourcePath;
		public bool Locked;
		
		public PartPackData(string id_value, bool locked)
		{
			PartPackID = id_value;
			NameKey = "PartPackName."+id_value;
			resourcePath = ("PartPackImage."+id_value);
			Level = "PartPackLevel."+id_value;
			Locked = locked;
		}
	}
}
