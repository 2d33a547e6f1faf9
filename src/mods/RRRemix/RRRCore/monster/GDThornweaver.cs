/*
 * Sets a given clone's health to the tier-3 value and replaces its default items with one throw
 * weapon made under the clone's name, with tier-3 damage and Greydwarf_throw_projectile passed
 * along.
 */
using UnityEngine;

namespace RRRCore.monster
{
    public static class GDThornweaver
    {
        public const string OriginalName = "Greydwarf_Shaman";
        private const int Tier = 3;

        public static void LateLoadGdThornweaver(GameObject clone)
        {
            Humanoid humanoid = clone.GetComponent<Humanoid>();
            humanoid.m_health = Balance.Enemy.BasicHealth(Tier);
            humanoid.m_defaultItems = new[] { RRRMobItem.Get(clone.name, "Greydwarf_throw", 0, Balance.Enemy.BasicDamage(Tier), "Greydwarf_throw_projectile") };
        }
    }
}
