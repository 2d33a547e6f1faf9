/*
 * Reads a prefab into names with Convert and builds a new prefab from those names with Make. Make
 * clones the original, clones each attack per mob and rewrites the Humanoid, BaseAI and MonsterAI
 * effect lists. A component missing on the clone leaves its lists unused. Each effect name goes
 * through RRRPrefabLoader.FindName, so it may name a game prefab or another custom mob.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    /// <summary>The JSON form (version 0.2.0) of one custom mob: the prefab it clones, its attacks and the prefab names in its effect lists.</summary>
    public class RRRMobData
    {
        /// <summary>
        /// A missing effect such as RRR_B becomes a new GameObject named _PLACEHOLDER_RRR_B.
        /// </summary>
        internal const string PLACEHOLDER_PREFIX = "_PLACEHOLDER_";

        /// <summary>
        /// These field names are the JSON keys. Convert sets both prefab names to the prefab's own
        /// name.
        /// </summary>
        public string sOriginalPrefabName;
        public string sNewPrefabName;
        public List<RRRAttackData> lAttacks = new List<RRRAttackData>();
        public List<string> lHitEffects = new List<string>();
        public List<string> lDeathEffects = new List<string>();
        public List<string> lConsumeItemEffects = new List<string>();
        /// <summary>
        /// BaseAI's idle sound list, kept as prefab names like the effect lists.
        /// </summary>
        public List<string> lIdleSound = new List<string>();
        public List<string> lAlertedEffects = new List<string>();
        public List<string> lWakeupEffects = new List<string>();

        public class RRRAttackData
        {
            public string sOriginalPrefabName;
            public List<string> lStartEffects = new List<string>();
            public List<string> lHitEffects = new List<string>();
            public List<string> lTriggerEffects = new List<string>();

            internal GameObject Make(string mobName)
            {
                // The clone's name is the mob name, an underscore and the attack name. For
                // example, RRR_A and troll_throw give RRR_A_troll_throw, so two mobs using one
                // attack get separate copies. The copy goes into both ZNetScene and ObjectDB.
                GameObject attack = RRRPrefabLoader.Clone(sOriginalPrefabName, mobName + "_" + sOriginalPrefabName, true, true);
                // An unknown attack name gives null, which Make then drops.
                if (attack == null) return null;

                // The attack prefab must carry an ItemDrop. Only the clone's shared data is
                // rewritten here.
                ItemDrop.ItemData.SharedData sharedData = attack.GetComponent<ItemDrop>().m_itemData.m_shared;
                sharedData.m_startEffect = Effects(lStartEffects);
                sharedData.m_hitEffect = Effects(lHitEffects);
                sharedData.m_triggerEffect = Effects(lTriggerEffects);
                // Every attack made is also recorded in RRRCustomMobDB.CustomAttackPrefabs.
                RRRCustomMobDB.CustomAttackPrefabs.Add(attack);
                return attack;
            }
        }

        public static RRRMobData Convert(GameObject prefab)
        {
            RRRMobData data = new RRRMobData { sOriginalPrefabName = prefab.name, sNewPrefabName = prefab.name };
            Humanoid humanoid = prefab.GetComponent<Humanoid>();
            if (humanoid)
            {
                // Only default items that exist and carry an ItemDrop become attacks. Their prefab
                // names are kept, so Make clones these originals again.
                data.lAttacks = humanoid.m_defaultItems.Where(item => item && item.GetComponent<ItemDrop>()).Select(item =>
                {
                    ItemDrop.ItemData.SharedData sharedData = item.GetComponent<ItemDrop>().m_itemData.m_shared;
                    return new RRRAttackData { sOriginalPrefabName = item.name, lStartEffects = Names(sharedData.m_startEffect), lHitEffects = Names(sharedData.m_hitEffect), lTriggerEffects = Names(sharedData.m_triggerEffect) };
                }).ToList();
                // Names drops entries whose prefab is null or destroyed, so empty slots don't
                // survive a round trip through JSON.
                data.lHitEffects = Names(humanoid.m_hitEffects);
                data.lDeathEffects = Names(humanoid.m_deathEffects);
                data.lConsumeItemEffects = Names(humanoid.m_consumeItemEffects);
            }

            BaseAI baseAI = prefab.GetComponent<BaseAI>();
            if (baseAI)
            {
                data.lIdleSound = Names(baseAI.m_idleSound);
                data.lAlertedEffects = Names(baseAI.m_alertedEffects);
            }

            MonsterAI monsterAI = prefab.GetComponent<MonsterAI>();
            if (monsterAI)
            {
                data.lWakeupEffects = Names(monsterAI.m_wakeupEffects);
            }

            return data;
        }

        /// <summary>Clones the original as this mob; an effect naming a prefab not made yet gets a placeholder, which RRRCustomMobDB.MakePrefabs resolves.</summary>
        public GameObject Make()
        {
            // Added to ZNetScene but not ObjectDB; attacks alone go into both.
            GameObject prefab = RRRPrefabLoader.Clone(sOriginalPrefabName, sNewPrefabName, true, false);
            if (prefab == null)
            {
                Plugin.log.LogWarning($"Custom mob {sNewPrefabName} not made: its original prefab {sOriginalPrefabName} doesn't exist.");
                return null;
            }

            Humanoid humanoid = prefab.GetComponent<Humanoid>();
            if (humanoid)
            {
                // Attacks that failed to clone are filtered out, so the array can be shorter than
                // lAttacks.
                humanoid.m_defaultItems = lAttacks.Select(attack => attack.Make(sNewPrefabName)).Where(Util.IsNotNull).ToArray();
                humanoid.m_hitEffects = Effects(lHitEffects);
                humanoid.m_deathEffects = Effects(lDeathEffects);
                humanoid.m_consumeItemEffects = Effects(lConsumeItemEffects);
            }

            BaseAI baseAI = prefab.GetComponent<BaseAI>();
            if (baseAI)
            {
                baseAI.m_idleSound = Effects(lIdleSound);
                baseAI.m_alertedEffects = Effects(lAlertedEffects);
            }

            MonsterAI monsterAI = prefab.GetComponent<MonsterAI>();
            if (monsterAI)
            {
                monsterAI.m_wakeupEffects = Effects(lWakeupEffects);
            }

            return prefab;
        }

        /// <summary>
        /// Needs a non-null effect list. The result is in the list's order.
        /// </summary>
        private static List<string> Names(EffectList effectList) =>
            effectList.m_effectPrefabs.Where(effectData => effectData.m_prefab).Select(effectData => effectData.m_prefab.name).ToList();

        /// <summary>
        /// Builds each EffectData with only m_prefab set; its other fields keep their defaults. A
        /// clone or game prefab found by name wins over a placeholder.
        /// </summary>
        private static EffectList Effects(List<string> names) => new EffectList
        {
            m_effectPrefabs = names.Select(name => new EffectList.EffectData { m_prefab = RRRPrefabLoader.FindName(name) ?? new GameObject(PLACEHOLDER_PREFIX + name) }).ToArray()
        };
    }
}
