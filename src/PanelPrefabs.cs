using System;
using UnityEngine;

/// <summary>
/// Serializable, so Unity's Inspector can set these panel prefab references.
/// </summary>
[Serializable]
public class PanelPrefabs
{
    public Transform battleSelect;
    public Transform botGallery;
    public Transform missionProgress;
    public Transform chooseMission;
    public Transform predakingIntro;
}
