/*
 * Creates one on/off switch per RRRMonsterName value and uses those switches to decide which
 * monster prefabs are built. Awake must run first, because IsMonsterEnabled reads the dictionary
 * that Awake fills. LateLoadPrefabsMonsters then clones the base prefab of each enabled variant
 * under its enum name and hands the clone to that monster's setup method. The export setting
 * declared here is read and then emptied by RRRCustomMobDB.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using BepInEx.Logging;
using RRRCore.monster;

namespace RRRCore
{
    public static class ConfigsMonsters
    {
        private const string SECTION_MONSTERSENABLED = "MonstersEnabled";
        private static Dictionary<RRRMonsterName, RRRConfig<bool>> Config_MonstersEnabled;
        public static ConfigEntry<string> Config_ExportExistingPrefabs;

        /// <summary>
        /// Throws if called before Awake, because the dictionary is still null.
        /// </summary>
        public static bool IsMonsterEnabled(RRRMonsterName monsterName) => Config_MonstersEnabled[monsterName].GetValue();

        internal static void Awake()
        {
            Config_MonstersEnabled = new Dictionary<RRRMonsterName, RRRConfig<bool>>();
            // Every enum value gets a key named after it, with a default of true and a description
            // from GetDesc. An enum value without a GetDesc case makes this loop throw.
            foreach (RRRMonsterName name in Util.AllOf<RRRMonsterName>())
            {
                Config_MonstersEnabled.Add(name, RRRConfig.Bind<bool>(Plugin.ConfigFile, SECTION_MONSTERSENABLED, name.ToString(), true, RRRMonsterNameData.GetDesc(name)));
            }

            Config_ExportExistingPrefabs = Plugin.ConfigFile.Bind<string>("PrefabTemplateExports", "PrefabNames", "", "Comma-separated list of monster prefab names to export templates to your config folder. Should be able to export prefabs from other mods, but will not export other custom prefabs made with this mod.");
        }

        public static void LateLoadPrefabsMonsters()
        {
            // Prefab work only runs in the main game scene; in any other scene nothing is cloned.
            if (!Util.IsGameInMainScene()) return;

            if (IsMonsterEnabled(RRRMonsterName.RRR_GDThornweaver))
            {
                GDThornweaver.LateLoadGdThornweaver(RRRPrefabLoader.Clone(GDThornweaver.OriginalName, RRRMonsterName.RRR_GDThornweaver.ToString(), true, false));
            }

            if (IsMonsterEnabled(RRRMonsterName.RRR_GhostVengeful))
            {
                GhostVengeful.LateLoadGhostVengeful(RRRPrefabLoader.Clone(GhostVengeful.OriginalName, RRRMonsterName.RRR_GhostVengeful.ToString(), true, false));
            }

            if (IsMonsterEnabled(RRRMonsterName.RRR_TrollTosser))
            {
                TrollTosser.LateLoadTrollTosser(RRRPrefabLoader.Clone(TrollTosser.OriginalName, RRRMonsterName.RRR_TrollTosser.ToString(), true, false));
            }

            if (IsMonsterEnabled(RRRMonsterName.RRR_Grig))
            {
                // Unlike the three variants above, Grig is built without a clone being passed in.
                Grig.LateLoadGrig();
            }
        }
    }
}
