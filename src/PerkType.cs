/// <summary>
/// What a GroundPerk drop gives when the player walks over it.
/// </summary>
public enum PerkType
{
    MaxAmmo,
    DoublePoints,
    BonusPoints,
    WoodBoost
}
