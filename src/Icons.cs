/*
 * Serializable holder for firepower, armor and speed icon objects, set in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class Icons  {
    public GameObject firepower;
    public GameObject armor;
    public GameObject speed;
}
