using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ServerSync;

namespace RRRCore
{
    [BepInPlugin(GUID, "RRRCore", "0.2.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "RRRCore";
        public static ConfigSync ConfigSync;
        public static ConfigFile ConfigFile;
        public static ManualLogSource log;

        private void Awake()
        {
            log = Logger;
            ConfigFile = Config;
            ConfigSync = new ConfigSync(GUID);
            Harmony harmony = new Harmony(GUID);
            ConfigsMonsters.Awake();
            ConfigsNpcs.Awake(harmony);
            harmony.CreateClassProcessor(typeof(Plugin)).Patch();
        }

        /// <summary>When the game loads its prefabs in the main scene: NPCs first, as custom NPCs clone RRR_NPC, then monsters, then custom mobs, which may clone either.</summary>
        [HarmonyPatch(typeof(ZNetScene), "Awake"), HarmonyPostfix]
        private static void LateLoadPrefabs()
        {
            if (!Util.IsGameInMainScene()) return;

            RRRCustomMobDB.LoadLocalTextures();
            RRRCustomMobDB.LoadLocalConfigs();
            ConfigsNpcs.LateLoadPrefabsNpcs();
            ConfigsMonsters.LateLoadPrefabsMonsters();
            RRRCustomMobDB.MakePrefabs();
            RRRCustomMobDB.DoExports();
        }
    }
}
