using UnityEngine;

namespace RRRCore.npc
{
    public static class Hostile
    {
        /// <summary>Makes a hostile NPC from RRR_NPC for each tier, with that tier's health and unarmed damage.</summary>
        public static void MakePrefabs()
        {
            for (int tier = 1; tier <= Balance.Enemy.BasicHealthArray.Length; tier++)
            {
                GameObject prefab = RRRPrefabLoader.Clone(RRRNpcName.Npc, RRRNpcName.HostileTiered(tier), true, false);
                Humanoid humanoid = prefab.GetComponent<Humanoid>();
                humanoid.m_health = Balance.Enemy.BasicHealth(tier);
                humanoid.m_faction = Character.Faction.Boss;
                humanoid.m_defaultItems = new[] { RRRMobItem.GetNpcUnarmed(Balance.Enemy.BasicDamage(tier)) };
            }
        }
    }
}
