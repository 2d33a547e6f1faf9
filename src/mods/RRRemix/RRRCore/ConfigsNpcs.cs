/*
 * Binds the NPC-related settings and builds NPC prefabs once the main scene is loaded. The base
 * NPC prefab is made on every such call, and the hostile set only when its synced switch is on. A
 * toggleable Harmony postfix on Humanoid.SetupVisEquipment copies hair and beard onto non-player
 * humanoids whose visual equipment is flagged as player-style. For ragdolls it also copies skin
 * and hair colour.
 */
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using RRRCore.npc;

namespace RRRCore
{
    public static class ConfigsNpcs
    {
        private const string SECTION_NPCSENABLED = "NpcsEnabled";
        private static RRRConfig<bool> Config_IsHostilesEnabled;
        private const string SECTION_OPTIONAL = "Features";
        public static RRRTogglePatch Patch_EnablePlayerAppearanceFeaturesForNpcs;

        public static bool IsHostilesEnabled() => Config_IsHostilesEnabled.GetValue();

        internal static void Awake(Harmony harmony)
        {
            Config_IsHostilesEnabled = RRRConfig.Bind<bool>(Plugin.ConfigFile, SECTION_NPCSENABLED, "Hostiles", true, "An all-tiers set of hostile NPC mobs.");

            Patch_EnablePlayerAppearanceFeaturesForNpcs = new EnablePlayerAppearanceFeaturesForNpcs().Bind(harmony, Plugin.ConfigFile, SECTION_OPTIONAL, true);
        }

        public static void LateLoadPrefabsNpcs()
        {
            if (!Util.IsGameInMainScene()) return;

            // The base NPC is built before the hostiles and does not depend on the Hostiles
            // switch.
            Npc.MakePrefab();

            if (IsHostilesEnabled())
            {
                Hostile.MakePrefabs();
            }
        }

        private class EnablePlayerAppearanceFeaturesForNpcs : RRRTogglePatch
        {
            public EnablePlayerAppearanceFeaturesForNpcs()
            {
                Description = "Normally, non-players cannot display Hair, Beards, Skin Color, or Hair Color. Only change if you know what you are doing.";
            }

            [HarmonyPatch(typeof(Humanoid), "SetupVisEquipment")]
            private static void Postfix(ref Humanoid __instance, VisEquipment visEq, bool isRagdoll)
            {
                // The patch stays applied, so the toggle is checked on each call.
                if (!Patch_EnablePlayerAppearanceFeaturesForNpcs.PatchIsEnabled()) return;

                if (visEq.m_isPlayer && !__instance.IsPlayer())
                {
                    visEq.SetBeardItem(__instance.m_beardItem);
                    visEq.SetHairItem(__instance.m_hairItem);
                    // Ragdolls also need colours, which are taken from the VisEquipment on the
                    // humanoid's own GameObject. A live character stops here, after hair and
                    // beard.
                    if (!isRagdoll) return;
                    VisEquipment ve = __instance.gameObject.GetComponent<VisEquipment>();
                    visEq.SetSkinColor(ve.m_skinColor);
                    visEq.SetHairColor(ve.m_hairColor);
                }
            }
        }
    }
}
