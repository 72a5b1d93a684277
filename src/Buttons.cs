/*
 * Serializable pair of home and back button objects, set in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class Buttons  {
    public GameObject homeButton;
    public GameObject backButton;
}
