using System.IO;
using System.Linq;
using BepInEx;
using RRRCore;
using UnityEngine;
using Xunit;

/// <summary>The plugin is started once for the run, in a fresh config folder: its Harmony patches and static state last for the process.</summary>
public class PluginTests
{
    private static readonly string ConfigFolder = Directory.CreateTempSubdirectory("rrrcore").FullName;

    static PluginTests()
    {
        Paths.ConfigPath = ConfigFolder;
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    [Fact]
    public void LoadingTheMainSceneMakesTheModsPrefabs()
    {
        var added = Program.LoadWorld("main", false).Select(prefab => prefab.name).ToList();

        Assert.Contains("RRR_NPC", added);
        Assert.Contains("RRR_Hostile_T6", added);
        Assert.Contains("RRR_Grig", added);
        Assert.True(File.Exists(Path.Combine(ConfigFolder, "rrrnpcs.custom.Example.json")));
    }
}
