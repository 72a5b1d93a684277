// Stand-in for the Easy Code Scanner plug-in: the camera is replaced by codes handed to SimulateScan (the player's "scan CODE").
using System;
using UnityEngine;

public static class EasyCodeScanner
{
    public static event Action<string> OnScannerMessage;
    public static event Action<string> OnScannerEvent;
    public static event Action<string> OnDecoderMessage;

    private static CodeScannerBridge bridge;
    private static bool open;
    private static string lastCode = string.Empty;
    private static Texture2D lastImage;

    // Creates the object that receives the native scanner's replies, as the plug-in does.
    public static void Initialize()
    {
        if (bridge == null)
        {
            GameObject go = new GameObject("CodeScannerBridge");
            UnityEngine.Object.DontDestroyOnLoad(go);
            bridge = go.AddComponent<CodeScannerBridge>();
        }
    }

    public static void launchScanner(bool showUI, string defaultTxt, int symbols, bool forceLandscape)
    {
        open = true;
        Raise(OnScannerEvent, "EVENT_OPENED");
    }

    // What the camera reads while the scanner is open: the code now, "EVENT_CLOSED" at the end of
    // the next frame, after every Update has seen the code. An empty code closes it as Back does.
    // Returns false when no scanner is open.
    public static bool SimulateScan(string code)
    {
        if (!open)
        {
            return false;
        }
        open = false;
        if (!string.IsNullOrEmpty(code))
        {
            lastCode = code;
            Raise(OnScannerMessage, code);
        }
        if (bridge != null)
        {
            bridge.closeAfterFrame = Time.frameCount;
        }
        else
        {
            Raise(OnScannerEvent, "EVENT_CLOSED");
        }
        return true;
    }

    // The picture of the last scan: a blank image that decodes to the last code.
    public static Texture2D getScannerImage(int width, int height)
    {
        lastImage = new Texture2D(width, height);
        return lastImage;
    }

    public static void decodeImage(int symbols, Texture2D image)
    {
        Raise(OnDecoderMessage, image != null && image == lastImage ? lastCode : string.Empty);
    }

    internal static void Closed()
    {
        Raise(OnScannerEvent, "EVENT_CLOSED");
    }

    private static void Raise(Action<string> handler, string value)
    {
        if (handler != null)
        {
            handler(value);
        }
    }
}

public class CodeScannerBridge : MonoBehaviour
{
    internal int closeAfterFrame = -1;

    private void LateUpdate()
    {
        if (closeAfterFrame >= 0 && Time.frameCount > closeAfterFrame)
        {
            closeAfterFrame = -1;
            EasyCodeScanner.Closed();
        }
    }
}
