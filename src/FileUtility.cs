/*
 * Reads, writes and deletes text files under Application.persistentDataPath.
 */
using UnityEngine;
using System.IO;

public class FileUtility : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static string Read(string filename)
	{
		// The name is appended with no separator, so it should start with one, as in "/save.txt".
		string fullpath = Application.persistentDataPath + filename;
		print("read file at path: " + fullpath);
		if(!File.Exists(fullpath)) {
			// A missing file is created empty, so Read returns an empty string instead of failing.
			File.Create(fullpath).Close();
		}
		
		return File.ReadAllText(fullpath);
	}
	
	public static void Write(string filename, string content)
	{
		string fullpath = Application.persistentDataPath + filename;
		if(!File.Exists(fullpath)) {
			File.Create(fullpath).Close();
		}
		
		File.WriteAllText(fullpath, content);
	}
	
	public static void Delete(string filename)
	{
		string fullpath = Application.persistentDataPath + filename;
		// Deleting a missing file does nothing.
		if(File.Exists(fullpath)) {
			File.Delete(fullpath);
		}
	}
}
