using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

/// <summary>
/// A mount point on a robot. Its child transforms are the attached parts, and a part is accepted
/// only if its type matches socketType, or if it is a ClipOn or SinglePost part on a ClipOrPost
/// socket.
/// </summary>
public class Socket : MonoBehaviour {
    private static Hashtable _socketNames;
    private static Hashtable _socketTypes;
    private static Hashtable _locationNames;

    public enum SocketTypes {
        Ball,
        SinglePost,
        DoublePostClose,
        DoublePostFar,
        Cover,
        ClipOn,
        Chest,
        Back,
        ClipOrPost,
        Shoulder, }
    public enum Directions {
        Center,
        Left,
        Right }

    public SocketTypes socketType;
    public Directions location;
    public Transform parent;        // Points to parent object to this one.
    public bool isRequired;
    public string id = "socket_";

    public Vector3 alternateRotation;

    private Quaternion _initRotation;

    // Use this for initialization
    void Awake () {
        // The lookup tables are built here so that static accessors called later find them ready.
        InitTables();
        // The rotation is captured before reparenting because assigning parent keeps the world
        // pose and so changes localRotation. ClipOrPost sockets restore this value for SinglePost
        // parts.
        _initRotation = gameObject.transform.localRotation;
        gameObject.transform.parent = parent;
    }

    void Start () {
    }

    #region methods
    /// <summary>
    /// Any child counts, including the marker added by AddMissingPartInidicator.
    /// </summary>
    public bool SocketFilled {
        get {
            return transform.childCount > 0;
        }
    }

    public void AddMissingPartInidicator(Transform prefab) {
        Transform missingPart = Instantiate(prefab) as Transform;
        missingPart.parent = transform;
        missingPart.gameObject.layer =0; //parents layer, i.e. 0
        missingPart.rotation =  Quaternion.identity;
        missingPart.localScale = new Vector3(0.5f,0.5f,0.5f);
        missingPart.localPosition = new Vector3(0,0,0);
        // The offset is applied in world space after local placement, so the marker always sits
        // one unit toward -z whatever the socket's rotation.
        Vector3 pos = missingPart.position;
        pos.z--;
        missingPart.position = pos;
    }

    public void DestroyChildren() {
        // Children are detached before Destroy because Destroy is deferred to the end of the
        // frame. While still attached, childCount would never drop and this loop would not end.
        while(transform.childCount > 0) {
            Transform child = transform.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }
    }

    public void AddPart(Transform part, SocketTypes partType, PartData partData) {
        // && binds tighter than ||, so the ClipOrPost case is tested only when the types differ.
        // Other mismatches are only logged and leave the part unparented.
        if (partType == socketType || 
            (socketType == SocketTypes.ClipOrPost) && 
             (partType == SocketTypes.ClipOn || partType == SocketTypes.SinglePost)) {
            if (socketType == SocketTypes.ClipOrPost) {
                // This is set before the part is parented so the part inherits it.
                // alternateRotation is in Euler degrees.
                gameObject.transform.localRotation = partType == SocketTypes.ClipOn ? Quaternion.Euler(alternateRotation) : _initRotation;
            }

            // find transform based on partData or use what is currently set in part
            Vector3 partLoc = partData == null || partData.loc == null ? part.localPosition : 
                new Vector3(partData.loc[0], partData.loc[1], partData.loc[2]);

            Quaternion partRot = partData == null || partData.rot == null ? part.localRotation : 
                Quaternion.Euler(partData.rot[0],partData.rot[1],partData.rot[2]);

            // The local pose is read before reparenting because assigning parent keeps the world
            // pose. Reapplying these values afterwards keeps the part's old local values under the
            // socket.
            Vector3 partScale = part.localScale;

            // On a fresh attach (no partData) the existing children are detached, not destroyed.
            // On load they are kept. The children are copied to a list first because detaching
            // during indexed access would shift GetChild indices.
            if (partData == null) {
                List<Transform> children = new List<Transform>();
                
                int childCount = gameObject.transform.childCount;
                for (int i = 0; i < childCount; i++) {
                    children.Add(gameObject.transform.GetChild(i));

                }
                foreach (Transform t in children) {
                    t.parent = null;
                }

            }
            // add part to socket
            part.parent = gameObject.transform;
            part.localPosition = partLoc;
            part.localRotation = partRot;
            part.localScale = partScale;
        } 
        else {
            Debug.LogError(String.Format("Can't add partType: {0} to socketType: {1}", partType, socketType));
        }
    }
    #endregion

    // Update is called once per frame
    void Update () {
    }

    #region socket accessors
    // These static dictionaries are to init the base strings used for lookup
    // of the socket name from parts xml.

    public string GetSocketName() {
        InitTables();
        return (string)_socketNames[socketType];
    }

    public static string GetSocketName(SocketTypes type) {
        InitTables();
        return (string)_socketNames[type];
    }

    /// <summary>
    /// Keys are lower case and case-sensitive. For an unknown name the lookup yields null, and
    /// unboxing null to int throws NullReferenceException.
    /// </summary>
    public static SocketTypes GetSocketType(string type) {
        InitTables();
        return (SocketTypes)((int)(_socketTypes[type]));
    }

    public static string GetLocationName(Socket.Directions loc) {
        InitTables();
        return (string)_locationNames[loc];
    }

    // This will create the socket names to base socket parent paths and key 
    // lookup dictionaries.  The keys of the dictionaries MUST match the related
    // sockets in the parts.xml file.
    private static void InitTables() {
        // All three tables are built together, so checking one covers them all.
        if (_socketNames != null) return;

        _socketNames = new Hashtable();
        _socketNames[SocketTypes.Ball] = "ball";
        _socketNames[SocketTypes.SinglePost] = "single_post";
        _socketNames[SocketTypes.DoublePostClose] = "double_post_close";
        _socketNames[SocketTypes.DoublePostFar] = "double_post_far";
        _socketNames[SocketTypes.Cover] = "cover";
        _socketNames[SocketTypes.ClipOn] = "clip_on";
        _socketNames[SocketTypes.Chest] = "chest";
        _socketNames[SocketTypes.Back] = "back";
        _socketNames[SocketTypes.ClipOrPost] = "clip_or_post";
        _socketNames[SocketTypes.Shoulder] = "shoulder";

        /// lower case of names for lookup
        _socketTypes = new Hashtable();
        // This table must stay the exact inverse of _socketNames.
        _socketTypes["ball"] =  SocketTypes.Ball;
        _socketTypes["single_post"] = SocketTypes.SinglePost;
        _socketTypes["double_post_close"] = SocketTypes.DoublePostClose;
        _socketTypes["double_post_far"] = SocketTypes.DoublePostFar;
        _socketTypes["cover"] = SocketTypes.Cover;
        _socketTypes["clip_on"] = SocketTypes.ClipOn;
        _socketTypes["chest"] = SocketTypes.Chest;
        _socketTypes["back"] = SocketTypes.Back;
        _socketTypes["clip_or_post"] = SocketTypes.ClipOrPost;
        _socketTypes["shoulder"] = SocketTypes.Shoulder;

        _locationNames = new Hashtable();
        _locationNames[Directions.Center] = "center";
        _locationNames[Directions.Left] = "left";
        _locationNames[Directions.Right] = "right";
    }
    #endregion

    #region xml
    // Serialize the socket to be included in a robot XML file.  This socket
    // was added to the robot by the spawn robot process.
    public string Serialize() {
        // The attributes written here must match those read by Deserialize. type and loc are
        // written as enum names (e.g. "ClipOrPost") because Deserialize uses Enum.Parse, not these
        // tables.
        string parentPath = string.Empty;

        // Includes up to the root and separates levels with a '/'.
        for (Transform t = parent, tRoot = parent.root; t != tRoot; t = t.parent) {
            parentPath = string.Format("/{0}{1}", t.name, parentPath);
        }
        // The path excludes the root, e.g. root > body > arm gives "body/arm". parent must lie
        // below the root. Otherwise the path is empty and Substring(1) throws.
        parentPath = parentPath.Substring(1); //remove leading slash

        // Package up vars for formatting in a display string.
        Vector3 pos = gameObject.transform.localPosition;
        // eulerAngles are recomputed from the quaternion, so saved values may differ from the
        // authored ones while giving the same rotation.
        Vector3 euler = gameObject.transform.localRotation.eulerAngles;
        Vector3 scale = gameObject.transform.localScale;

        string displayString = string.Format("<socket " +
                "name='{0}' " +
                "type='{1}' " +
                "loc='{2}' " +
                "id='{3}' " +
                "parent='{4}' " +
                "alt_rot_x='{5}' " +
                "alt_rot_y='{6}' " +
                "alt_rot_z='{7}' " +
                "x='{8}' " +
                "y='{9}' " +
                "z='{10}' " +
                "rot_x='{11}' " +
                "rot_y='{12}' " +
                "rot_z='{13}' " +
                "scale_x='{14}' " +
                "scale_y='{15}' " +
                "scale_z='{16}' " +
                "/>",
                name, socketType, location, id, parentPath,
                alternateRotation.x, alternateRotation.y, alternateRotation.z,
                pos.x, pos.y, pos.z,
                euler.x, euler.y, euler.z,
                scale.x, scale.y, scale.z

                );

        return displayString;
    }

    // Used when loading robot xml back into robot for display.  Mirror signature
    // of the Serialize method.  We save the the current position, rotation, parent
    // and alternate to restore the socket to the exact state.  The socket is included
    // in the robot xml file as a subnode.
    public static void Deserialize(XMLNode node, Transform parentObj) {
        // AddComponent runs the Socket's Awake immediately, before the fields below are assigned,
        // so the socket is moved under its parent again once that is known.
        GameObject go = new GameObject();
        go.name = node.GetValue("@name");
        go.transform.parent = parentObj;  // Temporarily attach the socket to the bot.  It will be moved by AddPart
        Socket socket = go.AddComponent<Socket>();
        // Enum.Parse is case-sensitive and throws ArgumentException on names it does not know.
        socket.socketType = (SocketTypes)Enum.Parse(typeof(SocketTypes),node.GetValue("@type"));
        socket.location = (Directions)Enum.Parse(typeof(Directions), node.GetValue("@loc"));
        socket.id = node.GetValue("@id");
        socket.alternateRotation.x = float.Parse(node.GetValue("@alt_rot_x"));
        socket.alternateRotation.y = float.Parse(node.GetValue("@alt_rot_y"));
        socket.alternateRotation.z = float.Parse(node.GetValue("@alt_rot_z"));

        // Find returns only active objects. If none matches, .transform throws.
        GameObject parentDisplay = GameObject.Find(node.GetValue("@parent"));        
        socket.parent = parentDisplay.transform;
        go.transform.parent = socket.parent;

        Vector3 scale = new Vector3(float.Parse(node.GetValue("@scale_x")), 
                                    float.Parse(node.GetValue("@scale_y")), 
                                    float.Parse(node.GetValue("@scale_z")));
        Vector3 pos = new Vector3( float.Parse(node.GetValue("@x")), 
                                   float.Parse(node.GetValue("@y")), 
                                   float.Parse(node.GetValue("@z")));
        Quaternion rot = Quaternion.Euler( new Vector3(float.Parse(node.GetValue("@rot_x")),
                                                       float.Parse(node.GetValue("@rot_y")), 
                                                       float.Parse(node.GetValue("@rot_z"))));
        go.transform.localScale = scale;
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
    }
    #endregion
}
