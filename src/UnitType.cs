/// <summary>
/// Unit kinds; None is 0, units take 1 to 3, and bonuses run from 10 to 21.
/// </summary>
public enum UnitType
{
    None,
    
    Zombie,
    PlantShooter,
    PlantExplosion,
    
    BonusSpeedUp = 10,
    BonusStaminaUnlimited,
    BonusShovelSpeedUp,
    BonusSoft,
    BonusLife,
    BonusMine,
    BonusBomb,
    BonusGift,
    BonusGiftTarget,
    BonusArtefact,
    BonusTreasureMap,
    BonusTreasure
}
