/*
 * Turns product records into display data. ProductCodesData decodes one JSON object and looks up a
 * localized name and pack name from its id. ProductData only derives its localization and resource
 * keys from an id, with no lookups.
 */
using UnityEngine;
using System.Collections;
using Parse;

namespace ConstructBotsUI
{	
    public class ProductCodesData
    {

        public string ProductID;
        public string ProductName;
        public string PackName;
        public string ResourcePath_Box;
        public string ResourcePath_Pack;

        /// <summary>
        /// Expects an object with "id", "pathBox" and "pathPack". For id "X", the name comes from
        /// key "ProductTypeDescription.X" and the pack name from "ProductTypePackName.X".
        /// </summary>
        public ProductCodesData(string json)
        {
            Hashtable dict = MiniJSON.JsonDecode (json) as Hashtable;
            ProductID = dict["id"] as string;
            Debug.Log(string.Format ("PRODUCT ID: {0}",ProductID));
            string descriptionKey = string.Format("ProductTypeDescription.{0}",ProductID);
            string packNameKey = string.Format("ProductTypePackName.{0}",ProductID);
            ProductName = Localization.Localize(descriptionKey);
            PackName = Localization.Localize(packNameKey);
            ResourcePath_Box = dict ["pathBox"] as string;
            ResourcePath_Pack = dict ["pathPack"] as string;
        }
    }

    public class ProductData
    {

        public string ProductID;
        public string NameKey;
        public string ResourcePath;
        public string ItemNumber;


        /// <summary>
        /// Only builds keys: for id "7", NameKey becomes "ProductName.7" and ItemNumber becomes
        /// "ProductItemNumber.7".
        /// </summary>
        public ProductData(string id_value)
        {
            ProductID = id_value;
            NameKey = string.Format("ProductName.{0}", id_value);
            ResourcePath = string.Format("ProductImage.{0}", id_value);
            ItemNumber = string.Format("ProductItemNumber.{0}", id_value);
        }
    }
}
