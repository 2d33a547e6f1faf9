/*
 * Drives the plugin through world loads with Program.LoadWorld, which returns the prefabs each
 * load added. The tests check the made monsters, NPCs, weapons, custom mob files, textures,
 * exports and reference fixes. All tests share one config file and the plugin's static prefab
 * data. So a test that edits the config puts the changed line back, and custom mob files are
 * deleted after their load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using RRRCore;
using UnityEngine;
using Xunit;

/// <summary>The plugin is started once for the run, in a fresh config folder: its Harmony patches and static state last for the process.</summary>
public class PluginTests
{
    /// <summary>
    /// A new temp folder for each run, so a config left by an earlier run can't change the defaults
    /// the tests expect.
    /// </summary>
    private static readonly string ConfigFolder = Directory.CreateTempSubdirectory("rrrcore").FullName;
    private static readonly string ConfigPath = Path.Combine(ConfigFolder, "RRRCore.cfg");

    static PluginTests()
    {
        // Must come before the plugin is added: adding the component runs its Awake, which binds
        // the config file in this folder.
        Paths.ConfigPath = ConfigFolder;
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    private static void EditConfig(string from, string to)
    {
        // Plain text replace of every match, then Reload so bound entries see the new value. If
        // from doesn't occur, nothing changes.
        File.WriteAllText(ConfigPath, File.ReadAllText(ConfigPath).Replace(from, to));
        Plugin.ConfigFile.Reload();
    }

    private static string Logged(Action action)
    {
        // Swaps Console.Out to collect what is written during the action, and restores it in
        // finally even when the action throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>
    /// Single throws unless exactly one added prefab has that name, so this also rules out
    /// duplicates.
    /// </summary>
    private static Humanoid Made(List<GameObject> added, string name) => added.Single(prefab => prefab.name == name).GetComponent<Humanoid>();

    /// <summary>
    /// Takes the first default item as the weapon; it must carry an ItemDrop.
    /// </summary>
    private static ItemDrop.ItemData.SharedData Weapon(Humanoid humanoid) => humanoid.m_defaultItems[0].GetComponent<ItemDrop>().m_itemData.m_shared;

    [Fact]
    public void StartBindsEveryEntryToTheConfigFile()
    {
        string config = File.ReadAllText(ConfigPath);

        // The checks include \n, so entries, their descriptions and section order must match the
        // file exactly.
        Assert.Contains("[MonstersEnabled]", config);
        Assert.Contains("## Tier3 Troll variant. Ranged Specialist.\nRRR_TrollTosser = True", config);
        Assert.Contains("[PrefabTemplateExports]", config);
        Assert.Contains("[NpcsEnabled]\n\n## An all-tiers set of hostile NPC mobs.\nHostiles = True", config);
        Assert.Contains("[Features]", config);
        Assert.Contains("EnablePlayerAppearanceFeaturesForNpcs = True", config);
    }

    [Fact]
    public void MainSceneMakesEachEnabledMonsterAtItsTier()
    {
        // false here and true in the export test: an exporting load and a load that writes no
        // templates.
        List<GameObject> added = Program.LoadWorld("main", false);

        Humanoid troll = Made(added, "RRR_TrollTosser");
        Assert.Equal(100, troll.m_health);
        Assert.Equal(48, Weapon(troll).m_damages.m_blunt);
        Assert.Equal("troll_throw_projectile", Weapon(troll).m_attack.m_attackProjectile.name);
        Humanoid ghost = Made(added, "RRR_GhostVengeful");
        Assert.Equal(48, Weapon(ghost).m_damages.m_fire);
        // Compared with the game's own Ghost prefab, which must stay unchanged by the variant.
        Assert.True(ghost.m_speed > ZNetScene.instance.GetPrefab("Ghost").GetComponent<Humanoid>().m_speed);
        Humanoid grig = Made(added, "RRR_Grig");
        Assert.Equal(150, grig.m_health);
        Assert.True(grig.gameObject.GetComponent<MonsterAI>().m_viewRange > ZNetScene.instance.GetPrefab("Wolf").GetComponent<MonsterAI>().m_viewRange);

        EditConfig("RRR_Grig = True", "RRR_Grig = False");
        // Disabling one entry keeps only that mob out of the next main-scene load.
        Assert.DoesNotContain(Program.LoadWorld("main", false), prefab => prefab.name == "RRR_Grig");
        EditConfig("RRR_Grig = False", "RRR_Grig = True");
        // A scene other than main adds nothing, since the ZNetScene.Awake postfix first checks
        // Util.IsGameInMainScene.
        Assert.Empty(Program.LoadWorld("start", false));
    }

    [Fact]
    public void NpcIsANonPlayerHumanoidAndHostilesHaveTheirTiers()
    {
        List<GameObject> added = Program.LoadWorld("main", false);

        Humanoid npc = Made(added, RRRNpcName.Npc);
        // The Player component is destroyed after its Humanoid fields are copied, so IsPlayer is
        // false. VisEquipment keeps the player look.
        Assert.False(npc.IsPlayer());
        Assert.NotNull(npc.gameObject.GetComponent<MonsterAI>());
        Assert.True(npc.gameObject.GetComponent<VisEquipment>().m_isPlayer);
        // 14 is Balance.Enemy.BasicDamage(1), the unarmed damage Npc.MakePrefab gives RRR_NPC.
        Assert.Equal(14, Weapon(npc).m_damages.GetTotalDamage());
        // Six tiers, matching the length of Balance.Enemy.BasicHealthArray that
        // Hostile.MakePrefabs loops over. BasicHealth(6) is 300.
        for (int tier = 1; tier <= 6; tier++)
        {
            Humanoid hostile = Made(added, RRRNpcName.HostileTiered(tier));
            Assert.Equal(Balance.Enemy.BasicHealth(tier), hostile.m_health);
            // Compared to three decimal places, as the total is a sum of float damages.
            Assert.Equal(Balance.Enemy.BasicDamage(tier), Weapon(hostile).m_damages.GetTotalDamage(), 3);
            // Hostile.MakePrefabs sets Boss, so hostiles don't side with players.
            Assert.NotEqual(Character.Faction.Players, hostile.m_faction);
        }

        EditConfig("Hostiles = True", "Hostiles = False");
        Assert.DoesNotContain(Program.LoadWorld("main", false), prefab => prefab.name.StartsWith(RRRNpcName.Hostile));
        EditConfig("Hostiles = False", "Hostiles = True");
    }

    [Fact]
    public void AppearancePatchDressesNpcsOnly()
    {
        Program.LoadWorld("main", false);
        Humanoid npc = ZNetScene.instance.GetPrefab(RRRNpcName.Npc).GetComponent<Humanoid>();
        // All four start flagged as player, so only the appearance patch decides what each gets.
        VisEquipment[] visEq = Enumerable.Range(0, 4).Select(_ => new GameObject("ragdoll").AddComponent<VisEquipment>()).ToArray();
        Array.ForEach(visEq, v => v.m_isPlayer = true);

        // Indexes 0 and 1 are RRR_NPC with either flag, 2 is the real Player prefab, and 3 is
        // RRR_NPC with the feature off.
        npc.SetupVisEquipment(visEq[0], false);
        npc.SetupVisEquipment(visEq[1], true);
        ZNetScene.instance.GetPrefab("Player").GetComponent<Player>().SetupVisEquipment(visEq[2], true);
        // Matches the EnablePlayerAppearanceFeaturesForNpcs line.
        EditConfig("ForNpcs = True", "ForNpcs = False");
        npc.SetupVisEquipment(visEq[3], true);
        EditConfig("ForNpcs = False", "ForNpcs = True");

        Assert.Equal(("Beard5", "Hair3", 0f), (visEq[0].m_beardItem, visEq[0].m_hairItem, visEq[0].m_skinColor.x));
        Assert.Equal((1f, 0.5f), (visEq[1].m_skinColor.x, visEq[1].m_hairColor.x));
        // Neither the Player nor an NPC with the feature off gets a beard from the patch.
        Assert.Equal((null, null), (visEq[2].m_beardItem, visEq[3].m_beardItem));
    }

    [Fact]
    public void MobWeaponIsARetunedCloneMadeOnce()
    {
        Program.LoadWorld("main", false);

        GameObject weapon = RRRMobItem.Get("Test", "Wolf_Attack1", 1, 100, "troll_throw_projectile");

        ItemDrop.ItemData.SharedData sharedData = weapon.GetComponent<ItemDrop>().m_itemData.m_shared;
        Assert.Equal((80f, 20f), (sharedData.m_damages.m_slash, sharedData.m_damages.m_pierce));
        Assert.Equal(25, sharedData.m_aiAttackRange);
        Assert.Same(ZNetScene.instance.GetPrefab("troll_throw_projectile"), sharedData.m_attack.m_attackProjectile);
        // The game's Wolf_Attack1 keeps its slash of 40, so only the returned clone is retuned.
        Assert.Equal(40, ObjectDB.instance.GetItemPrefab("Wolf_Attack1").GetComponent<ItemDrop>().m_itemData.m_shared.m_damages.m_slash);
        // The same name again returns the first weapon, and these different numbers are ignored.
        Assert.Same(weapon, RRRMobItem.Get("Test", "Wolf_Attack1", 1, 5));
        // sfx_neck_death has no ItemDrop, so making a weapon from it throws.
        Assert.Throws<NullReferenceException>(() => RRRMobItem.Get("Test", "sfx_neck_death", 1, 5));

        Program.LoadWorld("main", false);
        // After a reload, the weapon Get returns is listed in ZNetScene's prefabs again.
        Assert.Contains(RRRMobItem.Get("Test", "Wolf_Attack1", 1, 100), ZNetScene.instance.m_prefabs);
    }

    [Fact]
    public void CustomMobFilesAreMadeAndBrokenOnesSkipped()
    {
        // A's hit effect names RRR_B, made in the same load. ExportedC is an export file and is
        // not made, and Broken is cut off mid-string.
        Dictionary<string, string> files = new Dictionary<string, string>
        {
            ["rrrmonsters.custom.A.json"] = "{\"sOriginalPrefabName\":\"Troll\",\"sNewPrefabName\":\"RRR_A\",\"lHitEffects\":[\"RRR_B\"],\"lAttacks\":[{\"sOriginalPrefabName\":\"troll_throw\",\"lHitEffects\":[\"sfx_neck_death\"]}]}",
            ["rrrmonsters.custom.B.json"] = "{\"sOriginalPrefabName\":\"Wolf\",\"sNewPrefabName\":\"RRR_B\"}",
            ["rrrmonsters.custom.ExportedC.json"] = "{\"sOriginalPrefabName\":\"Wolf\",\"sNewPrefabName\":\"RRR_C\"}",
            ["rrrmonsters.custom.Broken.json"] = "{\n\"sOriginalPrefabName\":\n\"oops"
        };
        foreach (KeyValuePair<string, string> file in files) File.WriteAllText(Path.Combine(ConfigFolder, file.Key), file.Value);
        List<GameObject> added = null;

        string log = Logged(() => added = Program.LoadWorld("main", false));
        // Deleted before the asserts so a failed assert leaves no files for later loads in other
        // tests.
        foreach (string file in files.Keys) File.Delete(Path.Combine(ConfigFolder, file));

        Humanoid mobA = Made(added, "RRR_A");
        // The placeholder for RRR_B was resolved to the mob B made later in the load.
        Assert.Same(Made(added, "RRR_B").gameObject, mobA.m_hitEffects.m_effectPrefabs[0].m_prefab);
        Assert.Equal("RRR_A_troll_throw", mobA.m_defaultItems[0].name);
        // An attack's effect naming a game prefab resolves directly.
        Assert.Equal("sfx_neck_death", Weapon(mobA).m_hitEffect.m_effectPrefabs[0].m_prefab.name);
        Assert.DoesNotContain(added, prefab => prefab.name == "RRR_C" || prefab.name == "Example");
        Assert.Contains("Invalid custom prefab JSON", log);
        // The log quotes the broken text.
        Assert.Contains("\"oops", log);

        List<string> serialized = RRRCustomMobDB.Serialize();
        RRRCustomMobDB.Deserialize(serialized);
        // Serializing, loading and serializing again gives the same list.
        Assert.Equal(serialized, RRRCustomMobDB.Serialize());
    }

    [Fact]
    public void TexturesAreFoundByNameWithTheirSize()
    {
        // 24 bytes, the least LoadImage accepts for a PNG; the expected size is asserted below.
        byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 };
        File.WriteAllBytes(Path.Combine(ConfigFolder, "rrrtex.Stone.png"), png);

        Program.LoadWorld("main", false);

        // The name is the file name without the rrrtex. prefix and the .png extension.
        Assert.True(RRRCustomMobDB.TryGetTexture("Stone", out Texture2D texture));
        Assert.Equal((64, 32), (texture.width, texture.height));
    }

    [Fact]
    public void ListenServerExportsTemplatesAndDedicatedNone()
    {
        string example = Path.Combine(ConfigFolder, "rrrnpcs.custom.Example.json");
        // Each name listed is exported as rrrmonsters.custom.Exported<Name>.json, next to an NPC
        // template file.
        EditConfig("PrefabNames = ", "PrefabNames = Troll, Wolf");

        Program.LoadWorld("main", false);

        Assert.Contains("\"sOriginalPrefabName\": \"RRR_NPC\"", File.ReadAllText(example));
        Assert.Contains("\"troll_throw\"", File.ReadAllText(Path.Combine(ConfigFolder, "rrrmonsters.custom.ExportedTroll.json")));
        Assert.True(File.Exists(Path.Combine(ConfigFolder, "rrrmonsters.custom.ExportedWolf.json")));
        // The list is emptied after an export, so the next load exports nothing.
        Assert.Contains("PrefabNames = \n", File.ReadAllText(ConfigPath));

        // Deleted first so its absence after the second load shows that load wrote nothing.
        File.Delete(example);
        EditConfig("PrefabNames = ", "PrefabNames = Ghost");
        Program.LoadWorld("main", true);
        EditConfig("PrefabNames = Ghost", "PrefabNames = ");
        Assert.False(File.Exists(example));
        Assert.False(File.Exists(Path.Combine(ConfigFolder, "rrrmonsters.custom.ExportedGhost.json")));
    }

    [Fact]
    public void ReplaceRefsAndMixerGroupFix()
    {
        Program.LoadWorld("main", false);
        GameObject go = new GameObject("Refs");
        CharacterDrop characterDrop = go.AddComponent<CharacterDrop>();
        // A _RRR_REPLACEREF_ name is replaced by the prefab of that name, from ZNetScene here and
        // from ObjectDB for troll_throw.
        characterDrop.m_drops.Add(new CharacterDrop.Drop { m_prefab = new GameObject("_RRR_REPLACEREF_Troll") });
        Humanoid humanoid = go.AddComponent<Humanoid>();
        // A _RRR_REPLACEPATH_ name follows prefab, component, field and index; here Troll's first
        // death effect, sfx_neck_death. An unknown ref becomes null and is logged.
        humanoid.m_hitEffects.m_effectPrefabs = new[] { "_RRR_REPLACEPATH_Troll@Humanoid@m_deathEffects@0", "_RRR_REPLACEREF_Nothing" }
            .Select(name => new EffectList.EffectData { m_prefab = new GameObject(name) }).ToArray();
        ItemDrop itemDrop = go.AddComponent<ItemDrop>();
        itemDrop.m_itemData.m_shared.m_hitEffect.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = new GameObject("_RRR_REPLACEREF_troll_throw") } };
        AudioSource audioSource = go.AddComponent<AudioSource>();

        string log = Logged(() => RRRReplaceRefHandler.ProcessReplaceRefs(go));
        RRRReplaceRefHandler.TryFixSfxAudioMixerGroup(go);

        Assert.Same(ZNetScene.instance.GetPrefab("Troll"), characterDrop.m_drops[0].m_prefab);
        Assert.Same(ZNetScene.instance.GetPrefab("sfx_neck_death"), humanoid.m_hitEffects.m_effectPrefabs[0].m_prefab);
        Assert.Null(humanoid.m_hitEffects.m_effectPrefabs[1].m_prefab);
        Assert.Contains("Invalid ref 'Nothing'", log);
        Assert.Same(ObjectDB.instance.GetItemPrefab("troll_throw"), itemDrop.m_itemData.m_shared.m_hitEffect.m_effectPrefabs[0].m_prefab);
        // The fix gives the AudioSource the SFX mixer group.
        Assert.Equal("SFX", audioSource.outputAudioMixerGroup.name);

        // Without sfx_neck_death the fix finds no stock sound to take the group from, and logs it.
        ZNetScene.instance.m_prefabs.RemoveAll(prefab => prefab.name == "sfx_neck_death");
        audioSource.outputAudioMixerGroup = null;
        Assert.Contains("Couldn't find stock game sound", Logged(() => RRRReplaceRefHandler.TryFixSfxAudioMixerGroup(go)));
    }

    [Fact]
    public void BalanceTablesAreIndexedByTier()
    {
        Assert.Equal("defeated_eikthyr", Balance.Tiers.ProgressionKey(1));
        Assert.Equal((14f, 300f), (Balance.Enemy.BasicDamage(1), Balance.Enemy.BasicHealth(6)));
        // Tier 2 yields tier 1's foods followed by tier 2's.
        Assert.Equal(Balance.Food.T1.Concat(Balance.Food.T2), Balance.Food.AllAvailableAtTier(2));
    }

    [Fact]
    public void ScaleWarningIsGivenOnce()
    {
        ManualLogSource log = new ManualLogSource("Test");

        string output = Logged(() =>
        {
            Warnings.WarnScaleEvProgLevel(log, "raid1");
            Warnings.WarnScaleEvProgLevel(log, "raid2");
        });

        Assert.Contains("raid1", output);
        // The second call names another event yet still logs nothing, so the warning is given once
        // for the process, not once for each event.
        Assert.DoesNotContain("raid2", output);
    }
}
