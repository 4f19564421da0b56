/*
 * Loads every asset bundle found in a Chairs folder next to the plugin assembly, and makes one
 * settings button for each bundle plus a Default button. The chosen index is stored in the game's
 * prefs under "chairStorage". Index 0 means the default throne. Index n uses ChairBundles[n-1] and
 * Buttons[n]. On every scene load with a chair chosen, each ProBuilder object named "Throne" has
 * its mesh emptied, and the bundle's "Ultra_LawnChair" prefab is spawned as its child. Awake must
 * load bundles before making buttons, and make buttons before LoadLastSelected indexes into
 * Buttons.
 */
using BepInEx;
using BepInEx.Logging;
using FuckObberio;
using HarmonyLib;
using PluginConfig.API;
using PluginConfig.API.Decorators;
using PluginConfig.API.Fields;
using PluginConfig.API.Functionals;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace PlasticChair
{
    [BepInPlugin(GUID, Name, Version)]
    [BepInProcess("ULTRAKILL.exe")]

    public class PlasticChair : BaseUnityPlugin
    {
        public static string modLocation;
        public static List<AssetBundle> ChairBundles = new List<AssetBundle>();
        public static List<ButtonField> Buttons = new List<ButtonField>();
        /// <summary>
        /// Holds 0 for the default throne or n for the nth bundle. The starting value of 2 is
        /// replaced in Awake by LoadLastSelected.
        /// </summary>
        public static int Selected = 2;
        public static ManualLogSource Log;
        public static PlasticChair LP;
        public const string Name = "Plastic Chair";
        public const string Version = "1.0.0";
        public const string GUID = "crash.ultrakill.plasticchair";
        private static PluginConfigurator config;
        void Awake()
        {
            Harmony harmony = new Harmony("org.Crash.FuckObberio");
            harmony.PatchAll(Assembly.GetExecutingAssembly());
            Logger.LogInfo($"Plugin {GUID} is loaded!");
            config = PluginConfigurator.Create(Name, GUID);

            // The settings icon is read as a file URL to icon.png in the plugin's own folder.
            config.SetIconWithURL("file://" + Path.Combine(ModPath(), "icon.png"));
            modLocation = ModPath();
            Log = Logger;
            LoadPrefabs();
            MakeButtons();
            LoadLastSelected();

            // The handler reads Selected at each load, so a change made in the settings takes
            // effect on the next scene.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public static void LoadLastSelected()
        {
            // With no saved value, 2 is used. With two bundles, a save of 3 checks index 2, finds
            // null and resets to 0. A save of 0 checks index -1, which also gives null, so it
            // stays 0.
            int save = MonoSingleton<PrefsManager>.Instance.GetInt("chairStorage", 2);
            if (ChairBundles.ElementAtOrDefault(save - 1) == null)
            {
                Selected = 0;
                MonoSingleton<PrefsManager>.Instance.SetInt("chairStorage", Selected);
                
            }
            else
            {
                Selected = save;
                MonoSingleton<PrefsManager>.Instance.SetInt("chairStorage", Selected);
            }
            // Buttons holds one entry per bundle plus Default, so any index kept above is in
            // range.
            Buttons[Selected].displayName = addSelected(Buttons[Selected].displayName);
            // This logs the stored value, even when it was reset to 0.
            Log.LogInfo("Selected " + save);
        }



        public static string addSelected(string s)
        {
            // Removing the tag first keeps repeated calls from stacking it, so "Default
            // [SELECTED]" stays unchanged.
            return s.Replace(" [SELECTED]", "") + " [SELECTED]";
        }

        public static string removeSelected(string s)
        {
            return s.Replace(" [SELECTED]", "");
        }

        public static void LoadPrefabs()
        {
            foreach (FileInfo f in new DirectoryInfo(ChairPath()).GetFiles())
            {
                // Every file in the folder is loaded as a bundle in directory order, and that
                // order fixes the saved index of each chair. A file that is no bundle, such as a
                // build's .manifest, loads as null and is skipped.
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(ChairPath(), f.Name));
                if (bundle != null) ChairBundles.Add(bundle);
            }
        }

        public static void MakeButtons()
        {        
            new ConfigHeader(config.rootPanel, "Chairs", 24);
            int count = 1;
            // This one variable is shared by every button's closure and only carries the previous
            // index through a single click.
            int lastSelected = 0;
            ButtonField defaultButton = new ButtonField(config.rootPanel, "Default", GUID);
            Buttons.Add(defaultButton);
            defaultButton.onClick += (() =>
            {
                // The new choice is saved and tagged, then the old button is untagged, unless the
                // same button was clicked again.
                lastSelected = Selected;
                Selected = 0;
                MonoSingleton<PrefsManager>.Instance.SetInt("chairStorage", Selected);
                Log.LogInfo("Selected " + Selected);
                Buttons[Selected].displayName = addSelected(Buttons[Selected].displayName);
                if (lastSelected != Selected) Buttons[lastSelected].displayName = removeSelected(Buttons[lastSelected].displayName);
            });
            
            foreach (AssetBundle bundle in ChairBundles)
            {
                // Each closure needs its own copy of the index, because capturing count would give
                // every button the final count.
                int index = count;
                // The label comes from the bundle name, so "plastic_chair" becomes "Plastic
                // Chair".
                ButtonField button = new ButtonField(config.rootPanel, CreateNameProper(bundle.name), GUID);
                Buttons.Add(button);
                button.onClick += (() =>
                {
                    lastSelected = Selected;
                    Selected = index;
                    MonoSingleton<PrefsManager>.Instance.SetInt("chairStorage", Selected);
                    Log.LogInfo("Selected " + Selected);
                    Buttons[Selected].displayName = addSelected(Buttons[Selected].displayName);
                    if (lastSelected != Selected) Buttons[lastSelected].displayName = removeSelected(Buttons[lastSelected].displayName);
                });
                count++;
             }
        }

        public static string CreateNameProper(string s)
        {
            // A fixed en-US culture keeps the title casing the same whatever the player's locale
            // is.
            TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
            return textInfo.ToTitleCase(s.Replace("_", " "));
        }

        public static string GameDirectory()
        {
            // On Windows, dataPath is the game's _Data folder, one level below the game folder. On
            // macOS it is the app's Contents folder, two levels down. On other platforms it is
            // returned as is.
            string assetPath = Application.dataPath;

            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                assetPath = Utility.ParentDirectory(assetPath, 2);
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                assetPath = Utility.ParentDirectory(assetPath, 1);
            }
            return assetPath;
        }

        public static string ModDirectory()
        {
            return Path.Combine(GameDirectory(), "BepInEx", "plugins");
        }

        public static string ModPath()
        {
            // This cuts the file name off the calling assembly's path and returns its folder, with
            // no trailing separator.
            return Assembly.GetCallingAssembly().Location.Substring(0, Assembly.GetCallingAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar));
        }
        public static string ChairPath()
        {
            return Path.Combine(ModPath(), "Chairs");
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if(Selected != 0)
            {
                foreach (GameObject g in GetAllObjectsInScene())
                {
                    foreach (ProBuilderMesh m in g.GetComponents<ProBuilderMesh>())
                    {
                        // Matching is by object name alone, so every ProBuilder object named
                        // "Throne" in any loaded object list gets replaced.
                        if (m.gameObject.name == "Throne")
                        {
                            Log.LogInfo("Found");
                            // The meshes are cleared and pushed back empty, which hides the
                            // throne's geometry while keeping its objects as parents. By default,
                            // GetComponentsInChildren includes only active children.
                            foreach (ProBuilderMesh mChild in m.GetComponentsInChildren<ProBuilderMesh>())
                            {
                                mChild.Clear();
                                mChild.Rebuild();
                                mChild.Refresh();
                            }
                            m.Clear();
                            m.Rebuild();
                            m.Refresh();
                            // Every bundle must contain a GameObject asset named
                            // "Ultra_LawnChair".
                            GameObject prefab = ChairBundles[Selected - 1].LoadAsset<GameObject>("Ultra_LawnChair");
                            var rotation = Quaternion.Euler(-90, 0, -90);
                            var position = m.gameObject.transform.position;
                            // The chair is placed 2.71 units along world -z from the throne's
                            // origin, with a fixed rotation.
                            position.z -= 2.71f;
                            // Parenting the chair makes it follow the throne, and its 0.9 scale is
                            // relative to the throne's own scale.
                            GameObject chair = Instantiate(prefab, position, rotation, m.gameObject.transform);
                            chair.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                            
                        }
                    }
                }
            }
        }
        private static List<GameObject> GetAllObjectsInScene()
        {
            List<GameObject> objectsInScene = new List<GameObject>();

            // FindObjectsOfTypeAll also returns inactive objects. Objects with any hide flag set
            // are then dropped.
            foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
            {
                if (go.hideFlags != HideFlags.None)
                    continue;

                objectsInScene.Add(go);
            }

            return objectsInScene;
        }
    }
}
