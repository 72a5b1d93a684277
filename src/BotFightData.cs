/*
 * Serializable stat triple for one opponent, filled by BattleData.
 */
using UnityEngine;

[System.Serializable]
public class BotFightData  {
    public float FirePower;
    public float Armor;
    public float Speed;
}
