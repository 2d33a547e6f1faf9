/*
 * Name constants for NPC prefabs; HostileTiered(3) gives "RRR_Hostile_T3".
 */
namespace RRRCore
{
    public static class RRRNpcName
    {
        public const string Npc = "RRR_NPC";
        public static string HostileTiered(int tier) => $"{Hostile}_T{tier}";

        public const string Hostile = "RRR_Hostile";
    }
}
