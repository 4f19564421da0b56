/*
 * These tests drive the plug-in through the stub engine. A class fixture starts it once with a
 * second bundle and a saved choice. Each test then clicks buttons, edits the saved choice or loads
 * a level, and checks the labels, the stored pref and what sits under the Throne. The fixture and
 * all the tests share one configurator, the static Buttons, the PrefsManager singleton and every
 * object ever made. So each test first clicks the button whose selection it needs rather than
 * relying on a clean start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PluginConfig.API;
using PluginConfig.API.Decorators;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.SceneManagement;
using Xunit;
using static PlasticChair.PlasticChair;

namespace Tests
{
    // Starts the plug-in once for the run, as the loader does, with a second blank chair bundle and its build's
    // manifest beside the shipped one, and a saved choice that a bundle backs.
    public class Started
    {
        public readonly string[] namesAtStart;

        public Started()
        {
            // The "UnityFS" text lets the stub AssetBundle load this file as a bundle.
            File.WriteAllText(Path.Combine(ChairPath(), "garden_chair"), "UnityFS");
            // The manifest does not start with "UnityFS", and the first test expects only the two
            // chair bundles, with no manifest among them.
            File.WriteAllText(Path.Combine(ChairPath(), "garden_chair.manifest"), "ManifestFileVersion: 0");
            // Index 1 is the first bundle's button, since button 0 is Default.
            MonoSingleton<PrefsManager>.Instance.SetInt("chairStorage", 1);
            new GameObject("BepInEx_Manager").AddComponent<PlasticChair.PlasticChair>();
            // The labels are copied here because later tests move the " [SELECTED]" tag.
            namesAtStart = Buttons.Select(b => b.displayName).ToArray();
        }
    }

    public class PlasticChairTests : IClassFixture<Started>
    {
        private readonly Started started;

        public PlasticChairTests(Started started)
        {
            this.started = started;
        }

        /// <summary>
        /// The fallback of -1 tells a missing key apart from Default's 0.
        /// </summary>
        private static int SavedChair => MonoSingleton<PrefsManager>.Instance.GetInt("chairStorage", -1);

        private static GameObject WithMesh(string name)
        {
            GameObject g = new GameObject(name);
            // A count of three means a mesh was left alone, and zero means it was cleared.
            g.AddComponent<ProBuilderMesh>().positions.AddRange(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) });
            return g;
        }

        private static int Vertices(GameObject g) => g.GetComponents<ProBuilderMesh>().Single().positions.Count;

        // A Throne at (4, 1, 7) with a child, an object of another name and a hidden Throne, each with a mesh.
        private static (GameObject throne, GameObject child, GameObject other, GameObject hidden) LoadLevel()
        {
            // The hidden object shares the name "Throne", so only its hideFlags set it apart.
            GameObject throne = WithMesh("Throne"), child = WithMesh("Seat"), other = WithMesh("Wall"), hidden = WithMesh("Throne");
            throne.transform.position = new Vector3(4, 1, 7);
            child.transform.parent = throne.transform;
            hidden.hideFlags = HideFlags.HideInHierarchy;
            // The stub raises sceneLoaded at once, so the plug-in has acted before this returns,
            // also on objects left over from earlier loads.
            SceneManager.LoadScene("Level");
            return (throne, child, other, hidden);
        }

        [Fact]
        public void StartFillsThePanelAndRestoresTheSavedChair()
        {
            PluginConfigurator config = PluginConfigurator.configurators.Single();
            Assert.Equal("Chairs", ((ConfigHeader)config.rootPanel.fields[0]).text);
            Assert.Equal<object>(Buttons, config.rootPanel.fields.Skip(1));
            Dictionary<string, string> proper = new Dictionary<string, string> { ["ultra_lawn_chair"] = "Ultra Lawn Chair", ["garden_chair"] = "Garden Chair" };
            // Both sides are sorted so the order in which bundles are found does not matter.
            Assert.Equal(proper.Keys.Order(), ChairBundles.Select(b => b.name).Order());
            string[] expected = new[] { "Default" }.Concat(ChairBundles.Select(b => proper[b.name])).ToArray();
            // The saved 1 from the fixture marks the second label.
            expected[1] += " [SELECTED]";
            Assert.Equal(expected, started.namesAtStart);
            // The icon is given as a file URI, and LocalPath turns it back into a path.
            Assert.True(File.Exists(new Uri(config.iconURL).LocalPath));
        }

        [Fact]
        public void PickingAChairSavesItAndMovesTheTag()
        {
            // Picking 1 first checks that the tag moves instead of piling up.
            Buttons[1].Click();
            Buttons[2].Click();
            Assert.Equal(2, SavedChair);
            Assert.EndsWith(" [SELECTED]", Buttons[2].displayName);
            Assert.DoesNotContain("[SELECTED]", Buttons[1].displayName);
        }

        [Fact]
        public void ClickingTheChosenButtonAgainKeepsOneTag()
        {
            Buttons[0].Click();
            Buttons[0].Click();
            Assert.Equal("Default [SELECTED]", Buttons[0].displayName);
        }

        [Fact]
        public void ASavedChairWithNoBundleFallsBackToDefault()
        {
            // Buttons run from 0 to Count, so Count + 1 has no bundle behind it.
            MonoSingleton<PrefsManager>.Instance.SetInt("chairStorage", ChairBundles.Count + 1);
            LoadLastSelected();
            Assert.Equal(0, Selected);
            Assert.Equal(0, SavedChair);
            Assert.EndsWith(" [SELECTED]", Buttons[0].displayName);
        }

        [Fact]
        public void ALevelLoadReplacesTheThroneWithTheChosenChair()
        {
            Buttons[1].Click();
            var (throne, child, _, _) = LoadLevel();
            Assert.Equal(0, Vertices(throne));
            Assert.Equal(0, Vertices(child));
            Transform chair = Assert.Single(throne.transform.children, t => t.gameObject.name == "Ultra_LawnChair(Clone)");
            // This is the Throne's (4, 1, 7) with z moved back by 2.71.
            Assert.Equal(new Vector3(4, 1, 7 - 2.71f), chair.position);
            Assert.Equal(new Vector3(-90, 0, -90), chair.rotation.eulerAngles);
            Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), chair.localScale);
        }

        [Fact]
        public void LevelLoadsLeaveDefaultOtherNamesAndHiddenObjectsAsTheyWere()
        {
            Buttons[0].Click();
            var (throne, _, _, _) = LoadLevel();
            Assert.Equal(3, Vertices(throne));
            Assert.Single(throne.transform.children);
            // The chair is picked before the second load, so the other and hidden objects are
            // checked while a replacement is active.
            Buttons[1].Click();
            var (_, _, other, hidden) = LoadLevel();
            Assert.Equal(3, Vertices(other));
            Assert.Equal(3, Vertices(hidden));
            Assert.Empty(hidden.transform.children);
        }

        [Theory]
        [InlineData(RuntimePlatform.OSXPlayer, "/game")]
        [InlineData(RuntimePlatform.WindowsPlayer, "/game/Game.app")]
        [InlineData(RuntimePlatform.LinuxPlayer, "/game/Game.app/Contents")]
        public void FolderHelpersFindTheGameByPlatform(RuntimePlatform platform, string game)
        {
            Application.platform = platform;
            // With this dataPath, OSX expects two folders up, Windows one, and Linux the path
            // itself.
            Application.dataPath = "/game/Game.app/Contents";
            Assert.Equal(game, GameDirectory());
            Assert.Equal(Path.Combine(game, "BepInEx", "plugins"), ModDirectory());
        }
    }
}
