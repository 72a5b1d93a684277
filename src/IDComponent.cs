/*
 * Component holding an integer id in a serialized field; it is -1 until set.
 */
using UnityEngine;

[System.Serializable]
public class IDComponent : MonoBehaviour {

    [SerializeField] private int _id = -1;
    public int id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }
}
