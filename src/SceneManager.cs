using UnityEngine;
using System.Collections;


public class SceneManager : MonoBehaviour
{
    #region CONSTANTS

    public enum Scene
    {
        Loading,
        Video,
        Intro,
        Menu,
        Build,
        Gallery,
        MissionSelect,
        Videos,
        Settings,
        CodeScanner,
        Battle
    };

    #endregion

    #region MEMBERS

    private Hashtable _sceneTable;

    #endregion

    #region STATIC

    /// <summary>
    /// Holds the singleton instance
    /// </summary>
    private static SceneManager _instance;

    /// <summary>
    /// Accessor to the instance
    /// </summary>
    public static SceneManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    /// <summary>
    /// Called on the first frame.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    void Update()
    {
    }


    void Awake()
    {
        _instance = this;

        // Maps each Scene to the Unity scene name that ShowScene loads. The names must match
        // scenes in the build settings.
        _sceneTable = new Hashtable();
        _sceneTable[Scene.Loading] = "Loader_Scene";
        _sceneTable[Scene.Video] = "BuildUI_Video";
        _sceneTable[Scene.Intro] = "TitlePage";
        _sceneTable[Scene.Menu] = "MainMenu_Page";
        _sceneTable[Scene.Build] = "Build_Page";
        _sceneTable[Scene.Gallery] = "BotGallery_Page";
        _sceneTable[Scene.MissionSelect] = "MissonSelect_Page";
        // Videos has no scene of its own and maps to an empty name.
        _sceneTable[Scene.Videos] = string.Empty;
        _sceneTable[Scene.Settings] = "Options_Scene";
        _sceneTable[Scene.CodeScanner] = "Scanner_Page";
        _sceneTable[Scene.Battle] = "Battle_Page_2";
    }

    /// <summary>
    /// Show another scene, hide the current.
    /// </summary>
    /// <param name="scene">The Scene enum of the scene to show.</param>
    public void ShowScene(Scene scene)
    {
        string sceneId = (string)_sceneTable[scene];

        // Dead bot parts are cleared on every scene change, before the new level loads.
        DataManager.User.ClearDeadBotParts();

        Application.LoadLevel(sceneId);
    }
}
