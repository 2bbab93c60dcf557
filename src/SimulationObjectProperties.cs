/*
 * Holds the names of simulation properties as StaticString keys, each made from a string literal,
 * for lookups such as SimulationObjectWrapper.GetPropertyValue. The fields share no state and run
 * no code beyond their initializers, and a lookup goes by the literal's text, not by the field's
 * name.
 */
using UnityEngine;

/// <summary>
/// Almost every field's string equals the field's name. ShipExperience and ShipLevel are the
/// exceptions: each shares its text with another field, so both fields of such a pair reach the
/// same property.
/// </summary>
public static class SimulationObjectProperties {
    /// <summary>
    /// Editing a literal changes which property a lookup reaches, while renaming only the field
    /// changes nothing at run time.
    /// </summary>
    public static StaticString DustBonusPerCPAfterEncounter                 = "DustBonusPerCPAfterEncounter";
    public static StaticString DustTermBonus                                = "DustTermBonus";
    public static StaticString HeroXPPerAssignedTurn                        = "HeroXPPerAssignedTurn";
    /// <summary>
    /// HeroXPPerBattleVictory, Default, Defeat and Draw are four separate keys with a common
    /// prefix. ShipXPPerBattle has the same four suffixes, and none of these keys is derived from
    /// another here.
    /// </summary>
    public static StaticString HeroXPPerBattleVictory                       = "HeroXPPerBattleVictory";
    public static StaticString HeroXPPerBattleDefault                       = "HeroXPPerBattleDefault";
    public static StaticString HeroXPPerBattleDefeat                        = "HeroXPPerBattleDefeat";
    public static StaticString HeroXPPerBattleDraw                          = "HeroXPPerBattleDraw";
    /// <summary>
    /// XPPerEnnemyInjuredBonus and InvisibleForEnnemies spell that word the same way in their
    /// literals, and a lookup must match that spelling to find the property.
    /// </summary>
    public static StaticString HeroXPPerEnnemyInjured                       = "HeroXPPerEnnemyInjured";
    public static StaticString HeroXPPerConstruction                        = "HeroXPPerConstruction";
    public static StaticString InAlliance                                   = "InAlliance";
    /// <summary>
    /// MaxCommandPoint and CommandPoint are independent keys, and nothing here links a current
    /// value to its maximum. The same holds for Health/MaxHealth, Movement/MaxMovement and
    /// Weight/MaxWeight.
    /// </summary>
    public static StaticString MaxCommandPoint                              = "MaxCommandPoint";
    public static StaticString MoneyGatheredByLeech                         = "MoneyGatheredByLeech";
    public static StaticString NumberOfAllies                               = "NumberOfAllies";
    public static StaticString NumberOfWars                                 = "NumberOfWars";
    public static StaticString NumberOfEmpiresAtPeace                       = "NumberOfEmpiresAtPeace";
    public static StaticString RetroshipCostPercent                         = "RetroshipCostPercent";
    public static StaticString ScienceGatheredByLeech                       = "ScienceGatheredByLeech";
    public static StaticString ShipXPPerBattleDefault                       = "ShipXPPerBattleDefault";
    public static StaticString ShipXPPerBattleDefeat                        = "ShipXPPerBattleDefeat";
    public static StaticString ShipXPPerBattleDraw                          = "ShipXPPerBattleDraw";
    public static StaticString ShipXPPerBattleVictory                       = "ShipXPPerBattleVictory";
    public static StaticString UnarmedShipCostBonus                         = "UnarmedShipCostBonus";
    public static StaticString OwnershipGainBonus                           = "OwnershipGainBonus";
    public static StaticString OwnershipLossBonus                           = "OwnershipLossBonus";
    /// <summary>
    /// HeroInitialXP and ShipInitialXP are keys separate from CurrentXP, so reading one does not
    /// read the other.
    /// </summary>
    public static StaticString HeroInitialXP                                = "HeroInitialXP";
    public static StaticString AttackPoint                                  = "AttackPoint";
    public static StaticString Cloaking                                     = "Cloaking";
    public static StaticString CommandPoint                                 = "CommandPoint";
    public static StaticString DetectionRadius                              = "DetectionRadius";
    public static StaticString Health                                       = "Health";
    public static StaticString MaxHealth                                    = "MaxHealth";
    public static StaticString MaxMovement                                  = "MaxMovement";
    public static StaticString MilitaryPower                                = "MilitaryPower";
    public static StaticString Movement                                     = "Movement";
    public static StaticString MilitaryPowerInvasion                        = "MilitaryPowerInvasion";
    /// <summary>
    /// The healing keys come in variants by prefix and suffix. Fleet, Battle, Percent and Allied
    /// each give a distinct name, so FleetHealingPercentAllied and HealingPercentAllied are
    /// different properties.
    /// </summary>
    public static StaticString BattleHealing                                = "BattleHealing";
    public static StaticString BattleHealingPercent                         = "BattleHealingPercent";
    public static StaticString CanHeal                                      = "CanHeal";
    public static StaticString FleetBattleHealing                           = "FleetBattleHealing";
    public static StaticString FleetBattleHealingPercent                    = "FleetBattleHealingPercent";
    public static StaticString FleetHealing                                 = "FleetHealing";
    public static StaticString FleetHealingAllied                           = "FleetHealingAllied";
    public static StaticString FleetHealingPercent                          = "FleetHealingPercent";
    public static StaticString FleetHealingPercentAllied                    = "FleetHealingPercentAllied";
    public static StaticString Healing                                      = "Healing";
    public static StaticString HealingAllied                                = "HealingAllied";
    public static StaticString HealingPercent                               = "HealingPercent";
    public static StaticString HealingPercentAllied                         = "HealingPercentAllied";
    public static StaticString IdleShipXPPerTurn                            = "IdleShipXPPerTurn";
    public static StaticString MaxWeight                                    = "MaxWeight";
    /// <summary>
    /// ShipExperience is stored under the text CurrentXP, the same as the CurrentXP field below, so
    /// the two fields are interchangeable as keys.
    /// </summary>
    public static StaticString ShipExperience                               = "CurrentXP";
    public static StaticString ShipInitialHPBonus                           = "ShipInitialHPBonus";
    public static StaticString ShipInitialXP                                = "ShipInitialXP";
    /// <summary>
    /// ShipLevel is stored under the text Level, the same as the Level field further down, so both
    /// reach one property.
    /// </summary>
    public static StaticString ShipLevel                                    = "Level";
    public static StaticString Speed                                        = "Speed";
    public static StaticString FreeSpeed                                    = "FreeSpeed";
    /// <summary>
    /// FleetWormholeUnlock and FleetWormhole2Unlock differ only by the digit and are distinct keys.
    /// </summary>
    public static StaticString FleetWormholeUnlock                          = "FleetWormholeUnlock";
    public static StaticString FleetWormhole2Unlock                         = "FleetWormhole2Unlock";
    public static StaticString Weight                                       = "Weight";
    public static StaticString CurrentXP                                    = "CurrentXP";
    public static StaticString BuyOutBonus                                  = "BuyOutBonus";
    public static StaticString BypassBlockade                               = "BypassBlockade";
    public static StaticString FleetSpying                                  = "FleetSpying";
    /// <summary>
    /// IndustryToScienceConversionFactor only names a stored value; this class performs no
    /// conversion.
    /// </summary>
    public static StaticString IndustryOverProductionBonus                  = "IndustryOverProductionBonus";
    public static StaticString IndustryToScienceConversionFactor            = "IndustryToScienceConversionFactor";
    public static StaticString Influence                                    = "Influence";
    /// <summary>
    /// MaxTradeRoutes, TradeRoutes and the TradeRoutes bonus keys are all independent names, so any
    /// relation between a count and its maximum lives outside these fields.
    /// </summary>
    public static StaticString MaxTradeRoutes                               = "MaxTradeRoutes";
    /// <summary>
    /// MaxSystemPopulation/SystemPopulation and MaxPopulation/Population are two pairs of distinct
    /// keys; the System prefix makes them different properties.
    /// </summary>
    public static StaticString MaxSystemPopulation                          = "MaxSystemPopulation";
    public static StaticString SystemInvasionDefense                        = "SystemInvasionDefense";
    public static StaticString SystemInvasionRegeneration                   = "SystemInvasionRegeneration";
    public static StaticString SystemPopulation                             = "SystemPopulation";
    public static StaticString TradeRoutesDistanceBonusFactor               = "TradeRoutesDistanceBonusFactor";
    public static StaticString TradeRoutesBonuses                           = "TradeRoutesBonuses";
    public static StaticString TradeRoutesDustBonus                         = "TradeRoutesDustBonus";
    public static StaticString TradeRoutesScienceBonus                      = "TradeRoutesScienceBonus";
    public static StaticString InvisibleForEnnemies                         = "InvisibleForEnnemies";
    public static StaticString TradeRoutes                                  = "TradeRoutes";
    public static StaticString CurrentOwnership                             = "CurrentOwnership";
    public static StaticString Approval                                     = "Approval";
    public static StaticString Food                                         = "Food";
    public static StaticString FoodPerPop                                   = "FoodPerPop";
    public static StaticString FoodSurplus                                  = "FoodSurplus";
    public static StaticString FoodSurplusBonus                             = "FoodSurplusBonus";
    public static StaticString Industry                                     = "Industry";
    public static StaticString MaxPopulation                                = "MaxPopulation";
    /// <summary>
    /// Money and MoneyNet, like Science and ScienceNet, are separate keys, and neither is computed
    /// from the other here.
    /// </summary>
    public static StaticString Money                                        = "Money";
    public static StaticString MoneyNet                                     = "MoneyNet";
    public static StaticString Population                                   = "Population";
    public static StaticString Production                                   = "Production";
    public static StaticString Science                                      = "Science";
    public static StaticString ScienceNet                                   = "ScienceNet";
    /// <summary>
    /// ScienceUpkeep and Upkeep are distinct keys, and nothing in this class makes the unprefixed
    /// one a total of the prefixed one.
    /// </summary>
    public static StaticString ScienceUpkeep                                = "ScienceUpkeep";
    public static StaticString Upkeep                                       = "Upkeep";
    public static StaticString DepositSize                                  = "DepositSize";
    public static StaticString AssignationDelayLimit                        = "AssignationDelayLimit";
    public static StaticString BattleCardCostBonus                          = "BattleCardCostBonus";
    public static StaticString HealingCostBonus                             = "HealingCostBonus";
    public static StaticString Level                                        = "Level";
    /// <summary>
    /// MoneyLeechBonus and ScienceLeechBonus are keys separate from MoneyGatheredByLeech and
    /// ScienceGatheredByLeech above.
    /// </summary>
    public static StaticString MoneyLeechBonus                              = "MoneyLeechBonus";
    public static StaticString ScienceLeechBonus                            = "ScienceLeechBonus";
    /// <summary>
    /// The four XPPer...Bonus keys match the HeroXPPer... keys above by suffix only; each is looked
    /// up on its own.
    /// </summary>
    public static StaticString XPPerBattleBonus                             = "XPPerBattleBonus";
    public static StaticString XPPerAssignedTurnBonus                       = "XPPerAssignedTurnBonus";
    public static StaticString XPPerConstructionBonus                       = "XPPerConstructionBonus";
    public static StaticString XPPerEnnemyInjuredBonus                      = "XPPerEnnemyInjuredBonus";
    /// <summary>
    /// MaxHeroes and ExtraClonesAllowed follow the same pattern as the rest: the literal is the
    /// field name.
    /// </summary>
    public static StaticString MaxHeroes                                    = "MaxHeroes";
    public static StaticString ExtraClonesAllowed                           = "ExtraClonesAllowed";
}
