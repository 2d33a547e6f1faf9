/*
 * Lists the added monster variants and gives each a description, which ConfigsMonsters uses as the
 * text of its enable switch. Every enum value needs a case in GetDesc, because the default branch
 * throws ArgumentOutOfRangeException.
 */
using System;

namespace RRRCore
{
    public enum RRRMonsterName
    {
        RRR_GDThornweaver,
        RRR_GhostVengeful,
        RRR_TrollTosser,
        RRR_Grig
    }

    public static class RRRMonsterNameData
    {
        public static string GetDesc(RRRMonsterName name)
        {
            switch (name)
            {
                case RRRMonsterName.RRR_GDThornweaver:
                    return "Tier3 Greydwarf Shaman variant. Ranged Specialist.";
                case RRRMonsterName.RRR_GhostVengeful:
                    return "Tier3 Ghost variant with increased speed and fire damage.";
                case RRRMonsterName.RRR_TrollTosser:
                    return "Tier3 Troll variant. Ranged Specialist.";
                case RRRMonsterName.RRR_Grig:
                    return "Tier4 fast melee hunter/chaser. High detection and can teleport to ambush prey.";
                default:
                    // Reached by a cast value that is not defined in the enum, or by a new member
                    // that has no case here.
                    throw new ArgumentOutOfRangeException(nameof(name), name, null);
            }
        }
    }
}
