/*
 * Swaps tagged references inside a prefab for real game prefabs. A reference whose name starts
 * with the REF tag is replaced by the prefab named in the rest of its name. One that starts with
 * the PATH tag is replaced by an effect taken from another prefab's Humanoid. ProcessReplaceRefs
 * walks the active MonoBehaviours in the object and its children, rewriting all EffectList fields
 * plus CharacterDrop drops and ItemDrop attack effects. TryFixSfxAudioMixerGroup separately gives
 * a sound prefab the mixer group of a stock sound.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.Serialization;

namespace RRRCore
{
    public static class RRRReplaceRefHandler
    {
        private const string TAG_REPLACE_REF = "_RRR_REPLACEREF_";
        private const string TAG_REPLACE_PATH = "_RRR_REPLACEPATH_";
        private const char PATH_DELIMITER = '@';

        public static GameObject ProcessReplaceRefs(GameObject go)
        {
            // The default GetComponentsInChildren overload skips inactive components.
            foreach (MonoBehaviour script in go.GetComponentsInChildren<MonoBehaviour>())
            {
                ReplaceRefAllEffectLists(script);

                // Drop prefabs are not EffectLists, so they are replaced one by one; null entries
                // are left as they are.
                if (script is CharacterDrop characterDrop)
                {
                    characterDrop.m_drops.ForEach((CharacterDrop.Drop d) =>
                    {
                        if (Util.IsNotNull(d) && Util.IsNotNull(d.m_prefab))
                            d.m_prefab = TryReplaceRef(d.m_prefab);
                    });
                }

                // Item data is not a MonoBehaviour, so its shared data and both attacks are
                // searched for EffectList fields separately.
                if (script is ItemDrop itemDrop)
                {
                    ReplaceRefAllEffectLists(itemDrop.m_itemData.m_shared);
                    ReplaceRefAllEffectLists(itemDrop.m_itemData.m_shared.m_attack);
                    ReplaceRefAllEffectLists(itemDrop.m_itemData.m_shared.m_secondaryAttack);
                }
            }

            return go;
        }

        private static void ReplaceRefAllEffectLists(object obj)
        {
            // Reflection covers only public fields whose type is exactly EffectList, and each list
            // is written back after its entries change.
            foreach (FieldInfo info in obj.GetType().GetFields())
            {
                if (info.FieldType == typeof(EffectList))
                {
                    info.SetValue(obj, ReplaceRefEffectList((EffectList)info.GetValue(obj)));
                }
            }
        }

        private static EffectList ReplaceRefEffectList(this EffectList effectList)
        {
            for (int i = 0; i < effectList.m_effectPrefabs.Length; i++)
            {
                GameObject gameObject = effectList.m_effectPrefabs[i].m_prefab;
                // Empty slots are left alone, but a tag that fails to resolve sets the slot to
                // null.
                if (gameObject != null)
                {
                    effectList.m_effectPrefabs[i].m_prefab = TryReplaceRef(gameObject);
                }
            }

            return effectList;
        }

        private static GameObject TryReplaceRef(GameObject gameObject)
        {
            if (gameObject.name.StartsWith(TAG_REPLACE_REF))
            {
                return ReplaceRef(gameObject);
            }

            if (gameObject.name.StartsWith(TAG_REPLACE_PATH))
            {
                return ReplacePath(gameObject);
            }

            // Untagged prefabs are kept unchanged.
            return gameObject;
        }

        private static GameObject ReplaceRef(GameObject replaceRef)
        {
            return GetRef(replaceRef.name.Substring(TAG_REPLACE_REF.Length));
        }

        private static GameObject ReplacePath(GameObject replaceRef)
        {
            // The rest of the name is split on '@' and must have four parts: prefab, component,
            // field and index. For example, the PATH tag followed by
            // "Troll@Humanoid@m_hitEffects@0" returns the first hit effect of the Troll prefab's
            // Humanoid. Any other component name or part count, an unknown field, or a non-numeric
            // index gives null.
            string[] path = replaceRef.name.Substring(TAG_REPLACE_PATH.Length).Split(PATH_DELIMITER);
            if (path.Length == 4)
            {
                GameObject item = GetRef(path[0]);
                if (item == null) return null;

                MonoBehaviour parent;
                if (path[1] == "Humanoid")
                    parent = item.GetComponent<Humanoid>();
                else
                    return null;

                FieldInfo fieldInfo = parent.GetType().GetFields().FirstOrDefault((fi) => fi.Name == path[2]);

                if (fieldInfo == null) return null;

                if (fieldInfo.FieldType == typeof(EffectList))
                {
                    if (int.TryParse(path[3], out int index))
                    {
                        return ((EffectList)fieldInfo.GetValue(parent)).m_effectPrefabs[index].m_prefab;
                    }
                }

                return null;
            }

            return null;
        }

        private static GameObject GetRef(string prefabName)
        {
            // Looks in ZNetScene first and falls back to ObjectDB items. A name found in neither
            // is logged as an error and gives null.
            GameObject prefab = ZNetScene.instance.GetPrefab(prefabName);
            if (prefab == null)
                prefab = ObjectDB.instance.GetItemPrefab(prefabName);

            if (prefab == null)
            {
                Plugin.log.LogError("Invalid ref '" + prefabName + "'");
                return null;
            }

            return prefab;
        }

        internal static void TryFixSfxAudioMixerGroup(GameObject gameObject)
        {
            AudioSource audioSource = gameObject.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                // Only a source with no mixer group is changed. It takes the group of the stock
                // sfx_neck_death sound, so it plays through the same mixer group as that sound.
                if (audioSource.outputAudioMixerGroup == null)
                {
                    GameObject neckDeath = RRRPrefabLoader.FindName("sfx_neck_death");
                    if (Util.IsNotNull(neckDeath))
                    {
                        AudioSource neckDeathAudioSource = neckDeath.GetComponent<AudioSource>();
                        audioSource.outputAudioMixerGroup = neckDeathAudioSource.outputAudioMixerGroup;
                    }
                    else
                        Plugin.log.LogWarning("Couldn't find stock game sound to fix Audio Mixer Group.");
                }
            }
        }
    }
}
