/*
 * Keeps the custom mob definitions read from JSON and turns them into prefabs. LoadLocalConfigs
 * reads matching files under the BepInEx config folder and passes their text to Deserialize, which
 * replaces CustomMobs; Serialize turns the same list back into JSON strings. MakePrefabs builds
 * each definition and records those that succeed by new prefab name. It then swaps placeholder
 * effect prefabs on the built mobs and attack items for real ones. Textures are loaded separately
 * into a name-keyed lookup, and DoExports writes template files on a hosting, non-dedicated
 * server.
 */
using RRRCore.prefabs._0_2_0;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using fastJSON;
using UnityEngine;

namespace RRRCore
{
    public static class RRRCustomMobDB
    {
        /// <summary>
        /// Scratch list for file contents, emptied at the end of each LoadLocalConfigs.
        /// </summary>
        private static List<string> LocalJsons = new List<string>();
        private static List<RRRMobData> CustomMobs = new List<RRRMobData>();
        /// <summary>
        /// Filled by MakePrefabs only for mobs whose Make returned a prefab, and cleared together
        /// with CustomMobs in Deserialize.
        /// </summary>
        private static Dictionary<string, RRRMobData> MobDataDict = new Dictionary<string, RRRMobData>();
        private static Dictionary<string, Texture2D> TextureDict = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Both lists are emptied at the end of MakePrefabs once their effect placeholders are
        /// resolved, so each run only touches prefabs added since the previous run.
        /// </summary>
        internal static List<GameObject> CustomMobPrefabs = new List<GameObject>();
        internal static List<GameObject> CustomAttackPrefabs = new List<GameObject>();

        internal static bool TryGetTexture(string customTexture, out Texture2D texture) => TextureDict.TryGetValue(customTexture, out texture);

        /// <summary>
        /// Returns null, with a warning, for any name that MakePrefabs did not register.
        /// </summary>
        internal static RRRMobData GetMobData(string newPrefabName)
        {
            if (MobDataDict.TryGetValue(newPrefabName, out RRRMobData data))
            {
                return data;
            }

            Plugin.log.LogWarning("Failed to find MobData for clone " + newPrefabName + ". This is highly unusual!");
            return null;
        }

        internal static void MakePrefabs()
        {
            // Sorting by new prefab name gives the same build order no matter what order the files
            // were found in.
            CustomMobs.Sort((data1, data2) => data1.sNewPrefabName.CompareTo(data2.sNewPrefabName));

            foreach (RRRMobData mobData in CustomMobs)
            {
                GameObject prefab = mobData.Make();
                if (Util.IsNotNull(prefab))
                {
                    // Add throws on a second mob with the same new prefab name. It also throws if
                    // MakePrefabs runs again without a Deserialize in between, because this
                    // dictionary is not cleared here.
                    MobDataDict.Add(mobData.sNewPrefabName, mobData);
                    CustomMobPrefabs.Add(prefab);
                }
            }


            // This runs after the whole build loop, so every mob in this run already exists before
            // any placeholder name is looked up.
            foreach (GameObject gameObject in CustomMobPrefabs)
            {
                Humanoid humanoid = gameObject.GetComponent<Humanoid>();
                if (humanoid)
                {
                    foreach (var effectData in humanoid.m_hitEffects.m_effectPrefabs)
                    {
                        ProcessPlaceholders(effectData);
                    }
                    foreach (var effectData in humanoid.m_deathEffects.m_effectPrefabs)
                    {
                        ProcessPlaceholders(effectData);
                    }
                    foreach (var effectData in humanoid.m_consumeItemEffects.m_effectPrefabs)
                    {
                        ProcessPlaceholders(effectData);
                    }
                }

                BaseAI baseAI = gameObject.GetComponent<BaseAI>();
                if (baseAI)
                {
                    foreach (var effectData in baseAI.m_idleSound.m_effectPrefabs)
                    {
                        ProcessPlaceholders(effectData);
                    }    
                    foreach (var effectData in baseAI.m_alertedEffects.m_effectPrefabs)
                    {
                        ProcessPlaceholders(effectData);
                    }
                }


                MonsterAI monsterAI = gameObject.GetComponent<MonsterAI>();
                if (monsterAI)
                {
                    foreach (var effectData in monsterAI.m_wakeupEffects.m_effectPrefabs)
                    {
                        ProcessPlaceholders(effectData);
                    }
                }
            }

            CustomMobPrefabs.Clear();

            foreach (var gameObject in CustomAttackPrefabs)
            {
                // Expects each attack prefab to carry an ItemDrop; the start, hit and trigger
                // effect lists of its shared data are processed.
                ItemDrop itemDrop = gameObject.GetComponent<ItemDrop>();
                foreach (var effectData in itemDrop.m_itemData.m_shared.m_startEffect.m_effectPrefabs)
                {
                    ProcessPlaceholders(effectData);
                }

                foreach (var effectData in itemDrop.m_itemData.m_shared.m_hitEffect.m_effectPrefabs)
                {
                    ProcessPlaceholders(effectData);
                }

                foreach (var effectData in itemDrop.m_itemData.m_shared.m_triggerEffect.m_effectPrefabs)
                {
                    ProcessPlaceholders(effectData);
                }


            }
            CustomAttackPrefabs.Clear();
        }

        private static void ProcessPlaceholders(EffectList.EffectData effectData)
        {
            // The text after the prefix length is taken as the real prefab name, so the prefix is
            // expected at the start: the prefix followed by "fx_Boom" yields "fx_Boom". The
            // placeholder object is destroyed, and the slot then points at the prefab found under
            // that name.
            if ((effectData.m_prefab != null) && effectData.m_prefab.name.Contains(RRRMobData.PLACEHOLDER_PREFIX))
            {
                var clonedPrefabName = effectData.m_prefab.name.Substring(RRRMobData.PLACEHOLDER_PREFIX.Length);
                Object.Destroy(effectData.m_prefab);
                effectData.m_prefab = RRRPrefabLoader.FindName(clonedPrefabName);
            }
        }

        /// <summary>
        /// Produces one indented JSON string per mob, in the current CustomMobs order.
        /// </summary>
        public static List<string> Serialize() =>
            (from c in CustomMobs
                select JSON.ToNiceJSON(c, Util.JsonParameters)).ToList();
        public static void Deserialize(List<string> serializedMobs)
        {
            // Replaces rather than merges: both the definitions and the name lookup are cleared
            // first.
            CustomMobs.Clear();
            MobDataDict.Clear();
            for (var i = 0; i < serializedMobs.Count; i++)
            {
                var mobJson = serializedMobs[i];

                // A malformed entry is logged and skipped, so the remaining mobs still load.
                try
                {
                    CustomMobs.Add(JSON.ToObject<RRRMobData>(mobJson, Util.JsonParameters));
                }
                catch (System.Exception e)
                {
                    LogDeserializationError(mobJson, e.Message);
                }
            }
        }

        /// <summary>
        /// Tries to load any locally created mob config files inside the BepInEx config folder.
        /// </summary>
        public static void LoadLocalConfigs()
        {
            // Reloads the BepInEx config file before scanning for JSON files.
            Plugin.ConfigFile.Reload();
            // Searches all subfolders for names like rrrmonsters.custom.X.json. The export and
            // example templates written by ExportToFile also match this pattern, so they are
            // skipped here.
            foreach (var jsonFile in Directory.GetFiles(Paths.ConfigPath, "rrr*.custom.*.json", SearchOption.AllDirectories))
            {
                if (jsonFile.Contains("custom.Exported") || jsonFile.Contains("custom.Example"))
                    continue;

                LocalJsons.Add(File.ReadAllText(jsonFile));
            }

            Deserialize(LocalJsons);
            LocalJsons.Clear();
        }

        public static void LoadLocalTextures()
        {
            // Clears the lookup first, so a reload drops textures whose files are gone.
            TextureDict.Clear();

            foreach (var pngFile in Directory.GetFiles(Paths.ConfigPath, "rrrtex.*.png", SearchOption.AllDirectories))
            {
                // Strips ".png" and everything up to and including "rrrtex.":
                // ".../rrrtex.WolfFur.png" becomes "WolfFur", the key that TryGetTexture expects.
                var texName = pngFile.Remove(pngFile.Length - ".png".Length).Substring(pngFile.IndexOf("rrrtex") + "rrrtex.".Length);
                // The 2x2 size is only a starting size, since LoadImage resizes the texture to the
                // PNG's own dimensions. Two files with the same name in different folders make Add
                // throw.
                Texture2D tex = new Texture2D(2, 2);
                var data = File.ReadAllBytes(pngFile);
                ImageConversion.LoadImage(tex, data);
                TextureDict.Add(texName, tex);
            }
        }

        public static void DoExports()
        {
            // Exports run only where this instance is the server but not a dedicated one, which is
            // a player hosting the world.
            if (!ZNet.instance.IsServer() || ZNet.instance.IsDedicated()) return;

            DoNpcExports();
            DoMonsterExports();
        }

        private static void DoNpcExports()
        {
            if (!ZNet.instance.IsServer() || ZNet.instance.IsDedicated()) return;

            ExportToFile(ZNetScene.instance.GetPrefab("RRR_NPC"), "Example", true);
        }

        private static void DoMonsterExports()
        {
            if (!ZNet.instance.IsServer() || ZNet.instance.IsDedicated()) return;

            // Splits the setting on commas, trims each name and drops blanks: "Troll, ,Greydwarf "
            // gives Troll and Greydwarf. Names with no matching prefab are skipped without a
            // message.
            foreach (var originalName in ConfigsMonsters.Config_ExportExistingPrefabs.Value.Split(',').ToList().Select((s) => s.Trim()).Where((s) => !s.IsNullOrWhiteSpace()).ToList())
            {
                GameObject prefab = ZNetScene.instance.GetPrefab(originalName);
                if (Util.IsNotNull(prefab))
                {
                    ExportToFile(prefab, "Exported" + originalName);
                }
            }

            // Emptying the setting makes each requested export happen only once.
            ConfigsMonsters.Config_ExportExistingPrefabs.Value = "";
        }

        private static void ExportToFile(GameObject prefab, string newName, bool isNpc = false)
        {
            if (!ZNet.instance.IsServer() || ZNet.instance.IsDedicated()) return;

            RRRMobData data = RRRMobData.Convert(prefab);
            // NPC templates record RRR_NPC as their original prefab, while monster templates
            // record the exported prefab's own name.
            data.sOriginalPrefabName = isNpc ? RRRNpcName.Npc : prefab.name;
            data.sNewPrefabName = newName;
            // For example, an export of Troll is written to rrrmonsters.custom.ExportedTroll.json,
            // and the NPC template to rrrnpcs.custom.Example.json.
            string filename = (isNpc ? "rrrnpcs" : "rrrmonsters") + ".custom." + newName + ".json";
            File.WriteAllText(Path.Combine(Paths.ConfigPath, filename), JSON.ToNiceJSON(data, Util.JsonParameters));
        }

        private static void LogDeserializationError(string mobJson, string exceptionMessage)
        {
            Plugin.log.LogError("--------------------------------------------------------------");
            Plugin.log.LogError("Invalid custom prefab JSON. First 2 lines of broken file:");
            // Logs the second and third lines of the JSON text.
            using (var reader = new StringReader(mobJson))
            {
                reader.ReadLine(); // skip first
                Plugin.log.LogError(reader.ReadLine());
                Plugin.log.LogError(reader.ReadLine());
            }
            Plugin.log.LogError("--------------------------------------------------------------");
            Plugin.log.LogError("If given, number points to exact character index of error:");
            // Only the first line of the exception message is shown, indented.
            using (var reader = new StringReader(exceptionMessage))
            {
                Plugin.log.LogError("    " + reader.ReadLine());
            }
            Plugin.log.LogError("--------------------------------------------------------------");
        }
    }
}
