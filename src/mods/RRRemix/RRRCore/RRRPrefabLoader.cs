/*
 * Clones prefabs by name and keeps every clone under its new name, so FindName looks among the
 * clones before the game's own prefabs. A clone can be added to ZNetScene's prefab list,
 * ObjectDB's item list, both or neither. CloneRepeatable returns a clone already made under that
 * name instead of making a second one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RRRCore
{
    public static class RRRPrefabLoader
    {
        /// <summary>
        /// Keyed by new name: cloning again under a name replaces the entry, and a destroyed clone
        /// tests false, so lookups pass over it.
        /// </summary>
        private static readonly Dictionary<string, GameObject> Clones = new Dictionary<string, GameObject>();

        public static GameObject Clone(string originalName, string newName, bool addToZNetScene, bool addToObjectDB) =>
            Clone(FindName(originalName), newName, addToZNetScene, addToObjectDB);

        public static GameObject CloneRepeatable(ref bool isAlreadyCreated, string originalName, string newName, bool addToZNetScene, bool addToObjectDB) =>
            CloneRepeatable(ref isAlreadyCreated, FindName(originalName), newName, addToZNetScene, addToObjectDB);

        public static GameObject CloneRepeatable(ref bool isAlreadyCreated, GameObject original, string newName, bool addToZNetScene, bool addToObjectDB)
        {
            // A clone destroyed since, as by a scene load, counts as not created, so a fresh one
            // is made and the flag is false.
            isAlreadyCreated = Clones.TryGetValue(newName, out GameObject clone) && clone;
            return isAlreadyCreated ? clone : Clone(original, newName, addToZNetScene, addToObjectDB);
        }

        /// <summary>A prefab by that name among the clones and the game's, null where there is none.</summary>
        public static GameObject FindName(string name)
        {
            if (Clones.TryGetValue(name, out GameObject clone) && clone) return clone;

            // Needs ZNetScene.instance and ObjectDB.instance to exist.
            return ZNetScene.instance.GetPrefab(name) ?? ObjectDB.instance.GetItemPrefab(name);
        }

        private static GameObject Clone(GameObject original, string newName, bool addToZNetScene, bool addToObjectDB)
        {
            // An unknown original name reaches here as null, so nothing is cloned or registered.
            if (original == null) return null;

            GameObject clone = Object.Instantiate(original);
            clone.name = newName;
            if (addToZNetScene) ZNetScene.instance.m_prefabs.Add(clone);
            if (addToObjectDB) ObjectDB.instance.m_items.Add(clone);
            Clones[newName] = clone;
            return clone;
        }
    }
}
