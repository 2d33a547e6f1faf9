/*
 * Builds its own clone through RRRPrefabLoader instead of receiving one, then sets tier-4 health
 * and melee damage, 1.3 times the walk and run speed, and doubled view and hearing ranges.
 */
using UnityEngine;

namespace RRRCore.monster
{
    /// <summary>A fast melee hunter cloned from the Wolf. Its teleport to ambush prey is not built.</summary>
    public static class Grig
    {
        public const string OriginalName = "Wolf";
        private const int Tier = 4;
        private const float SpeedFactor = 1.3f;
        private const float DetectionFactor = 2f;

        public static void LateLoadGrig()
        {
            GameObject clone = RRRPrefabLoader.Clone(OriginalName, RRRMonsterName.RRR_Grig.ToString(), true, false);
            Humanoid humanoid = clone.GetComponent<Humanoid>();
            humanoid.m_health = Balance.Enemy.BasicHealth(Tier);
            humanoid.m_speed *= SpeedFactor;
            humanoid.m_runSpeed *= SpeedFactor;
            humanoid.m_defaultItems = new[] { RRRMobItem.Get(clone.name, "Wolf_Attack1", 0, Balance.Enemy.BasicDamage(Tier)) };
            MonsterAI monsterAI = clone.GetComponent<MonsterAI>();
            // With the example wolf's view 30 and hear 20 this gives 60 and 40; its speed 7 and
            // run 14 become 9.1 and 18.2.
            monsterAI.m_viewRange *= DetectionFactor;
            monsterAI.m_hearRange *= DetectionFactor;
        }
    }
}
