/*
 * Serializable record of the oil a player level requires.
 */
using System;

[Serializable]
public class PlayerLevelRequirements
{
    public float OilRequired;
}
