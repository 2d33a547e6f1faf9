// Stand-in for Valheim, the game: the components and fields RRRCore reads and writes, with none of the game's behaviour or content.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Faction
    {
        Players,
        Boss
    }

    public Faction m_faction;
    public float m_health;
    public float m_speed;
    public float m_runSpeed;
    public EffectList m_hitEffects = new EffectList();
    public EffectList m_deathEffects = new EffectList();

    public virtual bool IsPlayer() => false;
}

public class Humanoid : Character
{
    public GameObject[] m_defaultItems = new GameObject[0];
    public ItemDrop m_unarmedWeapon;
    public string m_beardItem;
    public string m_hairItem;
    public EffectList m_consumeItemEffects = new EffectList();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupVisEquipment(VisEquipment visEq, bool isRagdoll)
    {
    }
}

public class Player : Humanoid
{
    public override bool IsPlayer() => true;
}

public class VisEquipment : MonoBehaviour
{
    public bool m_isPlayer;
    public Vector3 m_skinColor;
    public Vector3 m_hairColor;
    public string m_beardItem;
    public string m_hairItem;

    public void SetBeardItem(string name) => m_beardItem = name;
    public void SetHairItem(string name) => m_hairItem = name;
    public void SetSkinColor(Vector3 color) => m_skinColor = color;
    public void SetHairColor(Vector3 color) => m_hairColor = color;
}

public class BaseAI : MonoBehaviour
{
    public float m_viewRange;
    public float m_hearRange;
    public EffectList m_idleSound = new EffectList();
    public EffectList m_alertedEffects = new EffectList();
}

public class MonsterAI : BaseAI
{
    public EffectList m_wakeupEffects = new EffectList();
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name;
            public HitData.DamageTypes m_damages;
            public HitData.DamageTypes m_damagesPerLevel;
            public string m_ammoType;
            public float m_aiAttackRange;
            public float m_aiAttackRangeMin;
            public float m_aiAttackMaxAngle;
            public float m_attackForce;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public StatusEffect m_equipStatusEffect;
            public EffectList m_startEffect = new EffectList();
            public EffectList m_hitEffect = new EffectList();
            public EffectList m_triggerEffect = new EffectList();
        }
    }
}

public class Attack
{
    public float m_drawDurationMin;
    public float m_drawStaminaDrain;
    public string m_drawAnimationState;
    public float m_speedFactor;
    public float m_speedFactorRotation;
    public float m_attackStartNoise;
    public float m_attackHitNoise;
    public float m_projectileVel;
    public float m_projectileVelMin;
    public float m_projectileAccuracy;
    public GameObject m_attackProjectile;
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_fire;

        /// <summary>
        /// Sums only the four types kept here; the game's DamageTypes has more, such as frost and
        /// poison.
        /// </summary>
        public float GetTotalDamage() => m_blunt + m_slash + m_pierce + m_fire;

        public void Modify(float multiplier)
        {
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_pierce *= multiplier;
            m_fire *= multiplier;
        }
    }
}

public class StatusEffect : Object
{
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    public class EffectData
    {
        public GameObject m_prefab;
    }
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new List<Drop>();

    public class Drop
    {
        public GameObject m_prefab;
    }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public bool m_isServer;
    public bool m_isDedicated;

    private void Awake() => instance = this;

    public bool IsServer() => m_isServer;
    public bool IsDedicated() => m_isDedicated;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake() => instance = this;

    /// <summary>
    /// Searches m_prefabs by name here; the game looks names up in a table built from m_prefabs in
    /// Awake, so prefabs added to the list later are not found there.
    /// </summary>
    public GameObject GetPrefab(string name) => m_prefabs.Find(prefab => prefab.name == name);
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    private void Awake() => instance = this;

    /// <summary>
    /// Also a linear search here; the game uses a hash table that it rebuilds from m_items.
    /// </summary>
    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}
