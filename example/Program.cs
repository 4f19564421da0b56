// The host's part, done as the loader and the game do it: starts the plug-in, shows its menu panel, clicks the
// buttons whose numbers are given as arguments, then loads a level built here with a Throne in it.
using System;
using System.Linq;
using PluginConfig.API;
using PluginConfig.API.Decorators;
using PluginConfig.API.Fields;
using PluginConfig.API.Functionals;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.SceneManagement;

new GameObject("BepInEx_Manager").AddComponent<PlasticChair.PlasticChair>();
ConfigPanel panel = PluginConfigurator.configurators.Single().rootPanel;
ShowPanel();
if (args.Length > 0)
{
    foreach (string number in args)
        panel.fields.OfType<ButtonField>().ElementAt(int.Parse(number)).Click();
    ShowPanel();
}

GameObject throne = WithMesh("Throne"), step = WithMesh("Throne Step"), wall = WithMesh("Wall");
throne.transform.position = new Vector3(0, 5, 20);
step.transform.parent = throne.transform;
SceneManager.LoadScene("Level");
foreach (GameObject g in new[] { throne, step, wall })
    Console.WriteLine($"{g.name}: {g.GetComponents<ProBuilderMesh>()[0].positions.Count} vertices");
foreach (Transform t in throne.transform.children)
    Console.WriteLine($"under Throne: {t.gameObject.name} at {t.position}, angles {t.rotation.eulerAngles}, scale {t.localScale}");

void ShowPanel()
{
    int number = 0;
    foreach (object field in panel.fields)
        Console.WriteLine(field is ConfigHeader header ? header.text : $"  {number++}: {((ButtonField)field).displayName}");
}

GameObject WithMesh(string name)
{
    GameObject g = new GameObject(name);
    g.AddComponent<ProBuilderMesh>().positions.AddRange(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) });
    return g;
}
