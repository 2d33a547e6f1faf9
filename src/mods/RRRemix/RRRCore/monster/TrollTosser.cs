/*
 * Sets a given clone's health to the tier-3 value and gives it one troll_throw weapon, made under
 * the clone's name with tier-3 damage and troll_throw_projectile passed along.
 */
using UnityEngine;

namespace RRRCore.monster
{
    public static class TrollTosser
    {
        public const string OriginalName = "Troll";
        private const int Tier = 3;

        public static void LateLoadTrollTosser(GameObject clone)
        {
            Humanoid humanoid = clone.GetComponent<Humanoid>();
            humanoid.m_health = Balance.Enemy.BasicHealth(Tier);
            humanoid.m_defaultItems = new[] { RRRMobItem.Get(clone.name, "troll_throw", 0, Balance.Enemy.BasicDamage(Tier), "troll_throw_projectile") };
        }
    }
}
