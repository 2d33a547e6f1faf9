/*
 * Binds a boolean config entry under the given section, keyed by the concrete subclass's type
 * name, then applies the Harmony patches that subclass declares; PatchIsEnabled reads that entry.
 */
using BepInEx.Configuration;
using HarmonyLib;

namespace RRRCore
{
    /// <summary>A Harmony patch class with a synced on/off entry named after it.</summary>
    public abstract class RRRTogglePatch
    {
        /// <summary>
        /// Must be set before Bind, since Bind passes it on as the entry's description.
        /// </summary>
        protected string Description;
        private RRRConfig<bool> Config_IsEnabled;

        public RRRTogglePatch Bind(Harmony harmony, ConfigFile config, string section, bool defaultValue)
        {
            Config_IsEnabled = RRRConfig.Bind(config, section, GetType().Name, defaultValue, Description);
            harmony.CreateClassProcessor(GetType()).Patch();
            return this;
        }

        public bool PatchIsEnabled() => Config_IsEnabled.GetValue();
    }
}
