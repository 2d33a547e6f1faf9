/*
 * Holds fixed balance tables indexed by a 1-based tier: boss-defeat keys, base enemy damage and
 * health, and food names grouped by tier. Each lookup subtracts one from the tier, so tier 1 reads
 * the first entry and a tier below 1 or past the end throws. Food lookups are cumulative: asking
 * for a tier returns every name from tier 1 up to and including it.
 */
using System.Collections.Generic;

namespace RRRCore
{
    public static class Balance
    {
        public static class Tiers
        {
            public static List<string> ProgressionKeys = new List<string>()
            {
                "defeated_eikthyr",
                "defeated_gdking",
                "defeated_bonemass",
                "defeated_dragon",
                "defeated_goblinking"
            };
            /// <summary>
            /// Tier 1 gives "defeated_eikthyr" and tier 5 gives "defeated_goblinking". The list has
            /// five keys, so tier 6 throws ArgumentOutOfRangeException.
            /// </summary>
            public static string ProgressionKey(int tier) => ProgressionKeys[tier - 1];
        }

        public static class Enemy
        {
            /// <summary>
            /// Both arrays hold six values, one for each tier from 1 to 6. For example,
            /// BasicDamage(3) returns 48 and BasicHealth(3) returns 100.
            /// </summary>
            public static float[] BasicDamageArray = { 14, 25, 48, 70, 110, 130 };
            public static float[] BasicHealthArray = { 30, 50, 100, 150, 200, 300 };
            public static float BasicDamage(int tier) => BasicDamageArray[tier - 1];

            public static float BasicHealth(int tier) => BasicHealthArray[tier - 1];
        }

        public static class Food
        {
            public static readonly List<string> T1 = new List<string>()
            {
                "CookedMeat",
                "Honey",
                "Mushroom",
                "NeckTailGrilled",
                "Raspberry"
            };

            public static readonly List<string> T2 = new List<string>()
            {
                "Blueberries",
                "Carrot",
                "CarrotSoup",
                "MushroomYellow",
                "QueensJam"
            };

            public static readonly List<string> T3 = new List<string>()
            {
                "Sausages",
                "Turnip",
                "TurnipStew"
            };

            public static readonly List<string> T4 = new List<string>()
            {
                ""
            };

            public static readonly List<string> T5 = new List<string>()
            {
                "BloodPudding",
                "Bread",
                "Cloudberry",
                "CookedLoxMeat",
                "LoxPie"
            };

            /// <summary>
            /// This list is not in the Tiers list below, so AllAvailableAtTier never returns these
            /// names.
            /// </summary>
            public static List<string> Exotic = new List<string>()
            {
                "FishCooked",
                "FishWraps",
                "SerpentMeatCooked",
                "SerpentStew"
            };

            /// <summary>
            /// Order matters: index i holds tier i+1, and AllAvailableAtTier walks the list from
            /// the start.
            /// </summary>
            private static readonly List<List<string>> Tiers = new List<List<string>>() { T1, T2, T3, T4, T5 };

            public static List<string> AllAvailableAtTier(int tier)
            {
                List<string> allOut = new List<string>();

                return AllAvailableAtTier(tier, ref allOut);
            }

            /// <summary>
            /// Appends tiers 1 through tier to allOut without clearing it first. Tier 2 adds the
            /// five T1 names and the five T2 names, 10 in all. Tier 0 or below adds nothing, and a
            /// tier above 5 throws once the loop passes the fifth list.
            /// </summary>
            public static List<string> AllAvailableAtTier(int tier, ref List<string> allOut)
            {
                for (int i = 0; i < tier; ++i)
                {
                    allOut.AddRange(Tiers[i]);
                }

                return allOut;
            }
        }
    }
}
