/*
 * Holds one persistent table of base damage keyed by tag, scaled by a shared multiplier. A second
 * copy destroys itself in Awake, so callers all go through Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalDamageManager : MonoBehaviour
{
    public static GlobalDamageManager Instance { get; private set; }

    [Header("Base damages per tag")]
    public float bulletBaseDamage = 25f;
    public float shellBaseDamage = 25f;
    public float knifeBaseDamage = 10f;
    public float knifeRunBaseDamage = 100f;
    public float reaperBulletBaseDamage = 50f;

    [Header("Global multiplier")]
    public float damageMultiplier = 1f;   // this is what upgrades. multiply this by like 1.1 and BOOM more damage.

    Dictionary<string, float> baseDamageByTag;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // The table copies the inspector values as they stand at Awake, so changing the base
        // fields afterwards does not change the damage returned.
        baseDamageByTag = new Dictionary<string, float>
        {
            { "Bullet",        bulletBaseDamage },
            { "ShellOne",      shellBaseDamage },
            { "Knife",         knifeBaseDamage },
            { "KnifeRun",      knifeRunBaseDamage },
            { "ReaperBullet",  reaperBulletBaseDamage }
        };
    }

    /// <summary>
    /// With damageMultiplier 1.1, a Bullet tag returns 25 × 1.1 = 27.5, while a tag outside the
    /// table returns 0 whatever the multiplier is.
    /// </summary>
    public float GetDamageForTag(string tag)
    {
        if (baseDamageByTag.TryGetValue(tag, out float baseVal))
        {
            return baseVal * damageMultiplier;
        }

        return 0f; // unknown weapons shouldn't do anything
    }


    // usefull for when upgrades come
    public void ApplyUpgradeMultiplier(float factor)
    {
        // Factors compound, so two calls with 1.1 give 1.21.
        damageMultiplier *= factor;
    }
}
