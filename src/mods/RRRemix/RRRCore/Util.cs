/*
 * Small static helpers used across the mod: mostly one-line predicates, plus a damage rescale that
 * sets the sum of a damage set while keeping each type's share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;
using UnityEngine.SceneManagement;

namespace RRRCore
{
    public static class Util
    {
        public static readonly JSONParameters JsonParameters = new JSONParameters();

        public static IEnumerable<T> AllOf<T>() where T : Enum => Enum.GetValues(typeof(T)).Cast<T>();

        public static bool IsGameInMainScene() => SceneManager.GetActiveScene().name == "main";

        public static bool IsNotNull(object obj) => obj != null;

        public static bool NonEmpty(string s) => !string.IsNullOrEmpty(s);

        /// <summary>Scales the damage types so that they add up to the total, keeping their shares.</summary>
        public static void RetuneDamage(ref HitData.DamageTypes damages, float total)
        {
            float current = damages.GetTotalDamage();
            // A zero total is left alone, since dividing by it would give infinity or NaN; e.g.
            // blunt 6 and slash 4 retuned to 20 gives factor 2, so blunt 12 and slash 8.
            if (current > 0)
            {
                damages.Modify(total / current);
            }
        }
    }
}
