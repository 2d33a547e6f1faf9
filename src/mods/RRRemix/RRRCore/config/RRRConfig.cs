/*
 * Binds a BepInEx config entry and registers it with Plugin.ConfigSync, so reads go through the
 * ServerSync-managed entry. The non-generic Bind only forwards to the constructor, so callers can
 * omit the type argument because it is inferred from defaultValue.
 */
using BepInEx.Configuration;
using ServerSync;

namespace RRRCore.config
{
    public class RRRConfig<T>
    {
        private readonly SyncedConfigEntry<T> syncedConfigEntry;

        public RRRConfig(ConfigFile config, string section, string key, T defaultValue,
            string description)
        {
            syncedConfigEntry = Plugin.ConfigSync.AddConfigEntry(config.Bind(section, key, defaultValue, description));
        }

        public string Key()
        {
            return syncedConfigEntry.SourceConfig.Definition.Key;
        }

        public T GetValue()
        {
            // Reads from the synced entry rather than the locally bound ConfigEntry.
            return syncedConfigEntry.Value;
        }
    }

    public static class RRRConfig
    {
        public static RRRConfig<T> Bind<T>(ConfigFile config, string section, string key, T defaultValue,
            string description)
        {
            return new RRRConfig<T>(config, section, key, defaultValue, description);
        }
    }
}
