/*
 * Takes a screenshot, waits until the image file exists on disk and then hands it to
 * EtceteraAndroid to save into the device gallery. TakeScreenshot starts a coroutine that clears
 * any old file, captures, polls for the new file, records the result in lastScreenshotStatus and
 * raises onScreenshotTaken. The single instance registers itself in Start and is reached through
 * the static instance property. GalleryPath and Filename set where the file goes under
 * Application.persistentDataPath. A helper can also read a RenderTexture into PNG bytes.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace ConstructBotsUI
{
    public class ScreenshotTaker : MonoBehaviour
    {
        public delegate void ScreenshotTakerEventHandler(GameObject gObj);
        /// <summary>
        /// Raised with this component's GameObject after every capture attempt, whether it
        /// succeeded or not, so listeners should read lastScreenshotStatus.
        /// </summary>
        public event ScreenshotTakerEventHandler onScreenshotTaken;

        /**
         * Internal stuff
         */
        private static ScreenshotTaker _instance;
        /// <summary>
        /// Folder name relative to Application.persistentDataPath; the capture call and the file
        /// checks both build their paths from it.
        /// </summary>
        private string _galleryPath = "tempDir";
        private string _filename ="temp_CB_screenshot.png";
        /// <summary>
        /// Stays "none" until a capture finishes, then becomes "true" or "false".
        /// </summary>
        private string _lastScreenshotStatus = "none";

        /** 
         * Internal Stuff
         * 
         */
        void Start()
        {
            // The instance is registered in Start, so instance is null for any caller that runs
            // before this component starts; a second ScreenshotTaker throws here.
            if(_instance == null)
            {
                _instance = this;
            }else{
                throw new System.Exception("Only one instance of ScreenshotTaker allowed. " + gameObject.name);
            }
        }

        /// <summary>
        /// Returns at once; the result arrives later through onScreenshotTaken.
        /// </summary>
        public void TakeScreenshot()
        {
            StartCoroutine(saveScreenshotToPhotoAlbum());
        }

        public string GalleryPath {
            get{return _galleryPath;}
            set{_galleryPath = value;}
        }

        public string Filename {
            get{return _filename;}
            set{_filename = value;}
        }

        public string lastScreenshotStatus {
            get{return _lastScreenshotStatus;}
        }

    	public static ScreenshotTaker instance {
            get {
                return _instance;
            }
        }

        private IEnumerator saveScreenshotToPhotoAlbum()
        {
            Debug.Log("***SCREENSHOT TAKER: path="+_filename);

            // The folder must exist before capture or the file cannot be written into it.
            if (!Directory.Exists(Application.persistentDataPath + "/" + _galleryPath + "/")) 
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + _galleryPath + "/");
            }

            // Removing the old file means the existence check below can only succeed once the new
            // capture has been written.
            if (File.Exists(Application.persistentDataPath + "/" + _galleryPath + "/" + _filename))
            {
                Debug.Log("*** DELETING OLD FILE...");
                File.Delete (Application.persistentDataPath + "/" + _galleryPath + "/" + _filename);
            }

            // Given a relative path, and the checks below look for it under persistentDataPath,
            // where the capture is expected to land on mobile.
            Application.CaptureScreenshot(_galleryPath+"/"+_filename);

            int count = 0;

            Debug.Log("*** FILE EXISTS? "+File.Exists (Application.persistentDataPath + "/" + _galleryPath + "/" + _filename) );
            // Capture writes the file asynchronously, so this polls every half second; count
            // passes 200 after the 201st wait, a limit of about 100 seconds.
            while(!File.Exists (Application.persistentDataPath + "/" + _galleryPath + "/" + _filename))
            {
                count++;
                Debug.Log("*** WAITING FOR FILE TO BE WRITTEN: attempts="+count);

                yield return new WaitForSeconds(0.5f);

                if (count > 200)
                {
                    break;
                }
            }
            
            if (File.Exists(Application.persistentDataPath + "/" + _galleryPath + "/" + _filename))
            {
                Debug.Log("*** FILE FOUND: attempting to save image to gallery...");

                // Status becomes "true" only when the gallery save reports success; if it fails,
                // the status keeps its previous value.
                if(EtceteraAndroid.saveImageToGallery(Application.persistentDataPath + "/" + _galleryPath + "/" + _filename,"ETCPic"))
                {
                    _lastScreenshotStatus = "true";
                    Debug.Log("*** ETCETERA SAVE SUCCESSFUL!");
                }
            }else{
                Debug.Log("*** COULD NOT FIND SCREENSHOT AT "+Application.persistentDataPath + "/" + _galleryPath + "/" + _filename);
                _lastScreenshotStatus = "false";
            }

            if(onScreenshotTaken != null)
            {
                onScreenshotTaken(this.gameObject);
            }

            yield return null;
        }

        /// <summary>
        /// ReadPixels copies from whatever RenderTexture is active, so rt is made active for the
        /// read and the previous one is restored afterwards.
        /// </summary>
        private byte[] GenerateImageDataFromRenderTexture(RenderTexture rt)
        {
            //store active
            RenderTexture oldTexture = RenderTexture.active;
            //make new active
            RenderTexture.active = rt;
        
            //temp texture
            Texture2D readTexture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
                
            //read pixels
            readTexture.ReadPixels(new Rect(0.0f, 0.0f, rt.width, rt.height), 0, 0);
            // Apply uploads the pixels that were read before encoding.
            readTexture.Apply();
                
            //reset the active render texture to what it was before
            RenderTexture.active = oldTexture;
            // RGB24 has no alpha channel, so the PNG is opaque.
            byte[] bytes = readTexture.EncodeToPNG();
            // The temporary texture is destroyed here so each call does not leave a Texture2D
            // behind.
            Destroy(readTexture);
                           
            return bytes;
        }
    }
}
