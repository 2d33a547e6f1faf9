/*
 * Logs the raid-spawn star warning only once per process, because a static flag suppresses every
 * later call.
 */
using BepInEx.Logging;

namespace RRRCore
{
    public static class Warnings
    {
        private static bool WarnedScaleEvProgLevel = false;
        public static void WarnScaleEvProgLevel(ManualLogSource log, string spawnDataName)
        {
            if (WarnedScaleEvProgLevel)
            {
                return;
            }
            log.LogWarning($"Just set Stars >2 on raid spawn '{spawnDataName}' due to your config settings. Enemies above 2 Stars will not display their stars properly without another mod.");
            // Set only after logging, so only the first spawn name that gets here is reported.
            WarnedScaleEvProgLevel = true;
        }
    }
}
