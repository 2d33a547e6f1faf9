/*
 * Turns a given clone into a tier-3 enemy that walks and runs 1.5 times as fast and hits with fire
 * only.
 */
using UnityEngine;

namespace RRRCore.monster
{
    public static class GhostVengeful
    {
        public const string OriginalName = "Ghost";
        private const int Tier = 3;
        private const float SpeedFactor = 1.5f;

        public static void LateLoadGhostVengeful(GameObject clone)
        {
            Humanoid humanoid = clone.GetComponent<Humanoid>();
            humanoid.m_health = Balance.Enemy.BasicHealth(Tier);
            humanoid.m_speed *= SpeedFactor;
            humanoid.m_runSpeed *= SpeedFactor;
            GameObject weapon = RRRMobItem.Get(clone.name, "Ghost_attack", 0, Balance.Enemy.BasicDamage(Tier));
            // Overwrites whatever damage mix Get produced with pure fire of the same tier-3
            // amount.
            weapon.GetComponent<ItemDrop>().m_itemData.m_shared.m_damages = new HitData.DamageTypes { m_fire = Balance.Enemy.BasicDamage(Tier) };
            humanoid.m_defaultItems = new[] { weapon };
        }
    }
}
