/*
 * Lets testers view the live GameManager config in the runtime inspector, save it as JSON to a
 * .txt file, pick a saved file or go back to defaults. Saving or picking a file stores its path
 * and a flag in PlayerPrefs, then reloads scene 0. On the next Awake the flag makes
 * LoadFromFileComponentFields parse the file and copy its int, float and bool fields into the live
 * config by reflection. The flag is cleared on quit, so a loaded file lasts only for the current
 * session.
 */
using IngameDebugConsole;
using RuntimeInspectorNamespace;
using SimpleFileBrowser;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class ConfigManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first ConfigManager to wake; any later one removes itself in Awake.
    /// </summary>
    public static ConfigManager Instance;

    public Button showConfigButton;
    public Button hideConfigButton;
    public Button hierarchyButton;
    public Button inspectorButton;
    public Button configsButton;

    /// <summary>
    /// Parent of the hierarchy and inspector panels, switched on and off as a whole by ShowConfigs
    /// and HideConfigs.
    /// </summary>
    public GameObject runtimePanels;
    public RuntimeHierarchy runtimeHierarchy;
    public RuntimeInspector runtimeInspector;


    /// <summary>
    /// The flag is 1 when a saved file should be applied on the next scene load; the path key names
    /// that file.
    /// </summary>
    private static string IsLoadedPrefKey = "IsLoadedConfig";
    private static string LoadedFilePathPrefKey = "LoadedFilePathConfig";



    //Store Config files in TempGameConfig, then copy all variables to gameConfigObject.
    //Only used to temporary store the Config files. Dont use for others purposes.
    private GameManager.GameConfigs tempGameConfig;
    /// <summary>
    /// The live config held by GameManager; the inspector and loading both edit this object in
    /// place.
    /// </summary>
    private GameManager.GameConfigs gameConfigObject;

    private void Awake()
    {
        //Singleton stuff:
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject; the return keeps the
            // duplicate from wiring buttons or loading a file.
            Destroy(this);
            return;
        }

        // Needs a GameManager in the scene; the button listeners and loading below all use this
        // reference.
        gameConfigObject = FindObjectOfType<GameManager>().gameConfig;

        showConfigButton.onClick.AddListener(ShowConfigs);
        hideConfigButton.onClick.AddListener(HideConfigs);
        hierarchyButton.onClick.AddListener(() => {
            // SetAsLastSibling draws the panel after its siblings, bringing it to the front.
            runtimeHierarchy.GetComponent<RectTransform>().SetAsLastSibling();
        });
        inspectorButton.onClick.AddListener(() => {
            runtimeInspector.GetComponent<RectTransform>().SetAsLastSibling();
        });
        configsButton.onClick.AddListener(() => {
            runtimeInspector.GetComponent<RectTransform>().SetAsLastSibling();
            runtimeInspector.Inspect(gameConfigObject);
        }); 
        
        // Runs on every scene load, including the one started by Restart, so a file picked before
        // the reload is applied here.
        CheckLoadedAndSetFile();
    }

    private void CheckLoadedAndSetFile()
    {
        if(PlayerPrefs.GetInt(IsLoadedPrefKey, 0)==1)
        {
            LoadFromFileComponentFields();
        }        
    }
    public void SaveConfigs()
    {
        FileBrowser.OnSuccess onSuccess = SaveComponentFields;
         // If user cancels load or save file browser this function is called.
        FileBrowser.OnCancel onCancel = null; 
        //Use Application.persistentDataPath if you are saving persistent files.
        string saveLocation = Application.persistentDataPath; 

        FileBrowser.ShowSaveDialog(onSuccess, onCancel, false, saveLocation, "Save", "Save");
    }
    /// <summary>
    /// A missing extension is added, e.g. "easy" becomes "easy.txt". The file is then selected too,
    /// so saving also restarts the game with it applied.
    /// </summary>
    public void SaveComponentFields(string filePath)
    {
        if (!filePath.EndsWith(".txt"))
        {
            filePath += ".txt";
        }

        File.WriteAllText(filePath, JsonUtility.ToJson(gameConfigObject));
        SelectSavedFile(filePath);
    }
    public void LoadConfigs()
    {
        FileBrowser.OnSuccess onSuccess = SelectSavedFile;
        // If user cancels load or save file browser this function is called.
        FileBrowser.OnCancel onCancel = null;

        // Use Application.persistentDataPath if you are saving persistent files.
        string saveLocation = Application.persistentDataPath;

        FileBrowser.ShowLoadDialog(onSuccess, onCancel, false, saveLocation, "Load", "Select");
    }

    public void SelectSavedFile(string filePath)
    {
        // PlayerPrefs.Save writes the keys to disk before the reload, so Awake in the new scene
        // sees them.
        PlayerPrefs.SetString(LoadedFilePathPrefKey, filePath);
        PlayerPrefs.SetInt(IsLoadedPrefKey, 1);
        PlayerPrefs.Save();
        Restart();
    }
    public void LoadFromFileComponentFields()
    {
        // Parsed into the separate tempGameConfig, so only the chosen fields are copied into the
        // live object.
        string fileText = File.ReadAllText(PlayerPrefs.GetString(LoadedFilePathPrefKey));
        tempGameConfig = JsonUtility.FromJson<GameManager.GameConfigs>(fileText);

        // Only public int, float and bool fields are copied. Arrays, lists, strings and nested
        // objects are skipped, which is why levels, tutorialLevel and badges are walked on their
        // own below.
        Type tempGameConfigType = gameConfigObject.GetType();
        FieldInfo[] myFieldInfo = tempGameConfigType.GetFields();
        foreach (FieldInfo fieldInfo in myFieldInfo)
        {
            if (fieldInfo.FieldType == typeof(int) || fieldInfo.FieldType == typeof(float) || fieldInfo.FieldType == typeof(bool))
            {
                fieldInfo.SetValue(gameConfigObject, fieldInfo.GetValue(tempGameConfig));
            }
        }

        //LEVELS
        for (int i = 0; i < gameConfigObject.levels.Length && i < tempGameConfig.levels.Length; i++)
        {
            // Copied index by index, bounded by both arrays, as the badges below.
            Type tempGameLevelsType = gameConfigObject.levels[i].GetType();
            FieldInfo[] levelFieldInfos = tempGameLevelsType.GetFields();
            foreach (FieldInfo fieldInfo in levelFieldInfos)
            {
                if (fieldInfo.FieldType == typeof(int) || fieldInfo.FieldType == typeof(float) || fieldInfo.FieldType == typeof(bool))
                {
                    fieldInfo.SetValue(gameConfigObject.levels[i], fieldInfo.GetValue(tempGameConfig.levels[i]));
                }
            }
        }

        //TUTORIAL
        Type tempGameConfigTutorialLevelType = gameConfigObject.tutorialLevel.GetType();
        FieldInfo[] tutorialLevelFieldInfos = tempGameConfigTutorialLevelType.GetFields();
        foreach (FieldInfo fieldInfo in tutorialLevelFieldInfos)
        {
            if (fieldInfo.FieldType == typeof(int) || fieldInfo.FieldType == typeof(float) || fieldInfo.FieldType == typeof(bool))
            {
                fieldInfo.SetValue(gameConfigObject.tutorialLevel, fieldInfo.GetValue(tempGameConfig.tutorialLevel));
            }
        }

        //BADGES
        for (int i = 0; i < gameConfigObject.badgeQuestList.Count && i < tempGameConfig.badgeQuestList.Count; i++)
        {
            // Bounded by both list counts. With 5 live quests and 3 in the file, only the first 3
            // are updated and the rest keep their values.
            Type tempGameBadgesType = gameConfigObject.badgeQuestList[i].GetType();
            FieldInfo[] badgeFieldInfos = tempGameBadgesType.GetFields();
            foreach (FieldInfo fieldInfo in badgeFieldInfos)
            {
                if (fieldInfo.FieldType == typeof(int) || fieldInfo.FieldType == typeof(float) || fieldInfo.FieldType == typeof(bool))
                {
                    fieldInfo.SetValue(gameConfigObject.badgeQuestList[i], fieldInfo.GetValue(tempGameConfig.badgeQuestList[i]));
                }
            }
        }


    }
    public void LoadDefaultComponentFields()
    {
        // With the flag cleared, Awake after the reload skips loading, and the config keeps the
        // values GameManager starts with.
        PlayerPrefs.SetInt(IsLoadedPrefKey, 0);
        PlayerPrefs.Save();
        Restart();
    }



    private void ShowConfigs()
    {
        showConfigButton.gameObject.SetActive(false);
        hideConfigButton.gameObject.SetActive(true);
        runtimePanels.SetActive(true);
        // Inspects the config only the first time, so an object picked from the hierarchy stays
        // selected across hide and show.
        if(runtimeInspector.InspectedObject == null)
        {
            runtimeInspector.Inspect(gameConfigObject);

        }
    }
    private void HideConfigs()
    {
        showConfigButton.gameObject.SetActive(true);
        hideConfigButton.gameObject.SetActive(false);
        runtimePanels.SetActive(false);
    }

    public void Restart()
    {
        // Hides the panels and stops showing scenes in the hierarchy, then reloads build scene 0.
        runtimeHierarchy.ExposeUnityScenes = false;
        HideConfigs();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    private void OnApplicationQuit()
    {
        // Clears the flag so the next launch starts with defaults; the stored path stays but is
        // unused until a file is selected again.
        PlayerPrefs.SetInt(IsLoadedPrefKey, 0);
        PlayerPrefs.Save();
    }
}
