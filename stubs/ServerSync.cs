// Stand-in for ServerSync, which syncs config entries from a game server to its clients.
// There is no game server here, so a synced entry's Value is the local entry's value.
using BepInEx.Configuration;

namespace ServerSync
{
    public class ConfigSync
    {
        public ConfigSync(string name)
        {
        }

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry) => new SyncedConfigEntry<T>(configEntry);
    }

    public class SyncedConfigEntry<T>
    {
        public readonly ConfigEntry<T> SourceConfig;

        public SyncedConfigEntry(ConfigEntry<T> sourceConfig)
        {
            SourceConfig = sourceConfig;
        }

        public T Value => SourceConfig.Value;
    }
}
