using System.Reflection;
using UnityEngine;

namespace RRRCore.npc
{
    public static class Npc
    {
        /// <summary>Makes RRR_NPC from the Player prefab: a Humanoid with the player's Humanoid fields and a MonsterAI, still looking like a player.</summary>
        public static void MakePrefab()
        {
            GameObject prefab = RRRPrefabLoader.Clone("Player", RRRNpcName.Npc, true, false);
            Player player = prefab.GetComponent<Player>();
            Humanoid humanoid = prefab.AddComponent<Humanoid>();
            foreach (FieldInfo field in typeof(Humanoid).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                field.SetValue(humanoid, field.GetValue(player));
            }
            Object.Destroy(player);

            humanoid.m_defaultItems = new[] { RRRMobItem.GetNpcUnarmed(Balance.Enemy.BasicDamage(1)) };
            prefab.AddComponent<MonsterAI>();
        }
    }
}
