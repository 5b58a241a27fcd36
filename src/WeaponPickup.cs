/*
 * Holds a pickup's weapon type, prices and buy-station flag, with no behavior of its own.
 */
using UnityEngine;

public class WeaponPickup : MonoBehaviour
{
    public enum WeaponType
    {
        Handgun,
        Submac,
        Shotgun,
        Reaper
    }

    [Header("Prices")]
    public float weaponPrice;
    public float ammoPrice;
    public bool isBuyStation;

    public WeaponType weaponType;
}
