// The game's part, on the stand-ins in stubs/: starts RRRCore as BepInEx would, then loads the main scene with the vanilla prefabs that the mod clones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using RRRCore;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        // Made absolute before the Plugin exists, because the plugin's base constructor joins it
        // with the GUID to name its .cfg file; with no argument it is a config folder under the
        // working directory.
        Paths.ConfigPath = Path.GetFullPath(args.Length > 0 ? args[0] : "config");
        // Created before LoadWorld so that its Harmony postfix on ZNetScene.Awake is in place by
        // the time the net scene is activated.
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();

        // The scene must be named main, or the postfix returns without building anything; false
        // makes this a non-dedicated server.
        foreach (GameObject prefab in LoadWorld("main", false))
        {
            Humanoid humanoid = prefab.GetComponent<Humanoid>();
            // Only added prefabs that have a Humanoid are reported, so added items and other
            // objects are skipped.
            if (!humanoid) continue;

            Console.WriteLine($"{prefab.name}: health {humanoid.m_health}, faction {humanoid.m_faction}");
            foreach (GameObject weapon in humanoid.m_defaultItems)
            {
                ItemDrop.ItemData.SharedData sharedData = weapon.GetComponent<ItemDrop>().m_itemData.m_shared;
                object damages = sharedData.m_damages;
                // DamageTypes is boxed so reflection can read its fields; each nonzero field is
                // printed without its first two characters, so m_slash 40 shows as slash 40.
                string types = string.Join(", ", damages.GetType().GetFields().Where(field => (float)field.GetValue(damages) != 0).Select(field => $"{field.Name.Substring(2)} {field.GetValue(damages)}"));
                GameObject projectile = sharedData.m_attack.m_attackProjectile;
                // A GameObject converts to false when null, so the projectile part is added only
                // when one is set.
                Console.WriteLine($"    {weapon.name}: damage {sharedData.m_damages.GetTotalDamage()} ({types})" + (projectile ? ", projectile " + projectile.name : ""));
            }
        }

        Console.WriteLine("Config folder " + Paths.ConfigPath + ":");
        // Lists what the run left in the config folder, such as the plugin's .cfg file.
        foreach (string file in Directory.GetFiles(Paths.ConfigPath))
        {
            Console.WriteLine("    " + Path.GetFileName(file));
        }
    }

    /// <summary>Loads a scene as a server: ZNet, ObjectDB, then ZNetScene with the vanilla prefabs. Returns the prefabs that the mod added.</summary>
    public static List<GameObject> LoadWorld(string sceneName, bool isDedicated)
    {
        SceneManager.LoadScene(sceneName);
        ZNet zNet = new GameObject("ZNet").AddComponent<ZNet>();
        zNet.m_isServer = true;
        zNet.m_isDedicated = isDedicated;

        ObjectDB objectDB = new GameObject("ObjectDB").AddComponent<ObjectDB>();
        // Order matters: the player takes index 0 as its unarmed weapon, and the four creatures
        // take indexes 1 to 4.
        objectDB.m_items.AddRange(new[]
        {
            Item("PlayerUnarmed", new HitData.DamageTypes { m_blunt = 6 }),
            Item("Greydwarf_throw", new HitData.DamageTypes { m_blunt = 10 }),
            Item("Ghost_attack", new HitData.DamageTypes { m_slash = 10, m_pierce = 10 }),
            Item("troll_throw", new HitData.DamageTypes { m_blunt = 70 }),
            Item("Wolf_Attack1", new HitData.DamageTypes { m_slash = 40, m_pierce = 10 })
        });

        GameObject player = new GameObject("Player");
        Player playerHumanoid = player.AddComponent<Player>();
        playerHumanoid.m_health = 25;
        playerHumanoid.m_unarmedWeapon = objectDB.m_items[0].GetComponent<ItemDrop>();
        playerHumanoid.m_beardItem = "Beard5";
        playerHumanoid.m_hairItem = "Hair3";
        VisEquipment visEquipment = player.AddComponent<VisEquipment>();
        visEquipment.m_isPlayer = true;
        visEquipment.m_skinColor = new Vector3 { x = 1, y = 0.8f, z = 0.6f };
        visEquipment.m_hairColor = new Vector3 { x = 0.5f, y = 0.3f, z = 0.1f };

        GameObject sfxNeckDeath = new GameObject("sfx_neck_death");
        sfxNeckDeath.AddComponent<AudioSource>().outputAudioMixerGroup = new AudioMixerGroup { name = "SFX" };

        GameObject netScene = new GameObject("_NetScene");
        // Kept inactive so that ZNetScene's Awake, and with it the mod's postfix, waits until the
        // vanilla prefabs are listed; Unity runs Awake on an inactive object only once it is
        // activated.
        netScene.SetActive(false);
        ZNetScene zNetScene = netScene.AddComponent<ZNetScene>();
        zNetScene.m_prefabs.AddRange(objectDB.m_items);
        zNetScene.m_prefabs.AddRange(new[]
        {
            player, sfxNeckDeath, new GameObject("Greydwarf_throw_projectile"), new GameObject("troll_throw_projectile"),
            Creature("Greydwarf_Shaman", 60, 2, objectDB.m_items[1], sfxNeckDeath),
            Creature("Ghost", 60, 3, objectDB.m_items[2], sfxNeckDeath),
            Creature("Troll", 600, 5, objectDB.m_items[3], sfxNeckDeath),
            Creature("Wolf", 80, 7, objectDB.m_items[4], sfxNeckDeath)
        });
        // Here 5 items plus 8 other prefabs make 13, so anything the mod appends during activation
        // starts at index 13.
        int vanillaCount = zNetScene.m_prefabs.Count;
        netScene.SetActive(true);
        return zNetScene.m_prefabs.Skip(vanillaCount).ToList();
    }

    private static GameObject Item(string name, HitData.DamageTypes damages)
    {
        GameObject item = new GameObject(name);
        // DamageTypes is a struct, so each item gets its own copy of the damages.
        item.AddComponent<ItemDrop>().m_itemData.m_shared.m_damages = damages;
        return item;
    }

    private static GameObject Creature(string name, float health, float speed, GameObject weapon, GameObject deathEffect)
    {
        GameObject creature = new GameObject(name);
        Humanoid humanoid = creature.AddComponent<Humanoid>();
        humanoid.m_faction = Character.Faction.Boss;
        humanoid.m_health = health;
        humanoid.m_speed = speed;
        // Run speed is twice walk speed, e.g. the Wolf's 7 and 14.
        humanoid.m_runSpeed = 2 * speed;
        humanoid.m_defaultItems = new[] { weapon };
        // All four creatures share the same sfx_neck_death object as their death effect.
        humanoid.m_deathEffects.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = deathEffect } };
        MonsterAI monsterAI = creature.AddComponent<MonsterAI>();
        monsterAI.m_viewRange = 30;
        monsterAI.m_hearRange = 20;
        return creature;
    }
}
