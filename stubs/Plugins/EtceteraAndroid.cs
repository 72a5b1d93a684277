// Stand-in for the Etcetera Android plug-in: the photo gallery is the folder Gallery under persistentDataPath.
using System.IO;
using UnityEngine;

public static class EtceteraAndroid
{
    // Copies the picture to Gallery/<title>_<n>.png; false when the picture does not exist.
    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        if (!File.Exists(pathToPhoto))
        {
            return false;
        }
        string folder = Path.Combine(Application.persistentDataPath, "Gallery");
        Directory.CreateDirectory(folder);
        string name = Path.GetFileNameWithoutExtension(title);
        int n = 1;
        while (File.Exists(Path.Combine(folder, name + "_" + n + ".png")))
        {
            n++;
        }
        File.Copy(pathToPhoto, Path.Combine(folder, name + "_" + n + ".png"));
        return true;
    }
}
