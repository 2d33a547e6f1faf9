/*
 * Builds per-owner weapon prefabs for mobs by cloning a stock item under a unique name and
 * retuning its damage. Clones are made through RRRPrefabLoader.CloneRepeatable. When the name
 * already exists, the earlier clone is returned untouched, so the first call's damage and
 * projectile settings win. Get can also turn the weapon into a projectile attack, and
 * GetNpcUnarmed clones the player's unarmed weapon for NPCs.
 */
using BepInEx.Logging;
using RRRCore.prefabs._0_2_0;
using UnityEngine;

namespace RRRCore
{
    public static class RRRMobItem
    {
        /// <summary>
        /// Owner "RRR_Troll", weapon "Club" and id "2" give "RRR_Troll_Club_2".
        /// </summary>
        private static string MakeName(string ownerName, string weaponName, string ownerWeaponId) => $"{ownerName}_{weaponName}_{ownerWeaponId}";

        public static GameObject Get(string ownerName, string weaponName, int ownerWeaponId, float damage, string projectileName = null)
        {
            string weaponCustomName = MakeName(ownerName, weaponName, ownerWeaponId.ToString());
            bool isAlreadyCreated = false;
            GameObject ret = RRRPrefabLoader.CloneRepeatable(ref isAlreadyCreated, weaponName, weaponCustomName, true, true);

            if (isAlreadyCreated) return ret;

            ItemDrop itemDrop = ret.GetComponent<ItemDrop>();

            // A weapon name whose prefab has no ItemDrop stops creation with an exception instead
            // of returning a clone.
            if (itemDrop == null)
            {
                throw new System.NullReferenceException("No ItemDrop component in prefab: " + weaponName);
            }

            ItemDrop.ItemData.SharedData sharedData = itemDrop.m_itemData.m_shared;
            Util.RetuneDamage(ref sharedData.m_damages, damage);
            // These ranged values are set, and the projectile prefab is looked up in ZNetScene,
            // only when a projectile name is given. Otherwise the cloned weapon keeps its own
            // attack settings apart from damage.
            if (Util.NonEmpty(projectileName))
            {
                sharedData.m_ammoType = "";
                sharedData.m_aiAttackRange = 25;
                sharedData.m_aiAttackRangeMin = 0;
                sharedData.m_aiAttackMaxAngle = 10;
                sharedData.m_attackForce = 15;
                sharedData.m_damagesPerLevel.Modify(0);
                sharedData.m_attack.m_drawDurationMin = 0f;
                sharedData.m_attack.m_drawStaminaDrain = 20;
                sharedData.m_attack.m_drawAnimationState = "";
                sharedData.m_secondaryAttack.m_drawDurationMin = 0f;
                sharedData.m_secondaryAttack.m_drawStaminaDrain = 20;
                sharedData.m_secondaryAttack.m_drawAnimationState = "";
                sharedData.m_attack.m_speedFactor = 0;
                sharedData.m_attack.m_speedFactorRotation = 0.5f;
                sharedData.m_attack.m_attackStartNoise = 20;
                sharedData.m_attack.m_attackHitNoise = 30;
                sharedData.m_attack.m_projectileVel = 30;
                sharedData.m_attack.m_projectileVelMin = 2;
                sharedData.m_attack.m_projectileAccuracy = 2;
                sharedData.m_attack.m_attackProjectile = ZNetScene.instance.GetPrefab(projectileName);
            }
            
            return ret;
        }

        public static GameObject GetNpcUnarmed(float damage)
        {
            // Damage is part of the name, so 25 gives "RRR_NPC_Unarmed_D25" and each distinct
            // damage value gets its own clone.
            string weaponCustomName = MakeName(RRRNpcName.Npc, "Unarmed", $"D{damage}");
            bool isAlreadyCreated = false;
            GameObject ret = RRRPrefabLoader.CloneRepeatable(ref isAlreadyCreated, ZNetScene.instance.GetPrefab("Player").GetComponent<Player>().m_unarmedWeapon.gameObject, weaponCustomName, true, true);

            if (isAlreadyCreated) return ret;

            ItemDrop.ItemData.SharedData sharedData = ret.GetComponent<ItemDrop>().m_itemData.m_shared;
            sharedData.m_name = weaponCustomName; // going to use this to ID every time a hit is registered to npc, so would collide otherwise
            Util.RetuneDamage(ref sharedData.m_damages, damage);
            // Removes any equip status effect carried over from the player's unarmed weapon.
            sharedData.m_equipStatusEffect = null;

            return ret;
        }
    }
}
