/*
 * Serializable holder for the game, reward and end panel prefabs.
 */
using UnityEngine;

[System.Serializable]
public class BattlePagePanelPrefabs
{
    public Transform game;
    public Transform reward;
    public Transform end;
}
