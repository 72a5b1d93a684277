using System.Collections;

/// <summary>
/// A parsed element. Keys are child element names (mapped to lists of nodes) and "@"-prefixed
/// attribute names (mapped to strings).
/// </summary>
public class XMLNode : Hashtable {
    public XMLNode() {
    }

    // utility method that converts the value to the approp object
    public XMLNodeList GetNodeList(string path) {
        return GetObject(path) as XMLNodeList;
    }

    public XMLNode GetNode(string path) {
        return GetObject(path) as XMLNode;
    }

    /// <summary>
    /// Returns null when the path ends on something other than a string.
    /// </summary>
    public string GetValue(string path) {
        return GetObject(path) as string;
    }

    // Return an approp. object given a 'path'.  The path is a traditional
    // filesystem-like path, but uses the > (greater-than sign) as the delimiter.
    // A node name could represent either a NameValueCollection or a List
    // depending on the number of child nodes with the same name or wether there
    // are attributes or not
    private object GetObject(string path) {
        // Example: "opponents>0>@image_path" takes list "opponents", then its element 0, then that
        // node's attribute. A missing key returns null at once. A path ending on a list name
        // returns the whole list. A non-numeric index after a list throws FormatException.
        string[] parts = path.Split('>');
        XMLNode node = this;
        XMLNodeList list = null;
        bool isList = false;

        for (int i = 0; i < parts.Length; i++) {
            // are we suppose to start accessing a list, if so jump into it
            if (isList) {
                node = (XMLNode)list[int.Parse(parts[i])];
                isList = false;
            } else {
                // is this node a list of nodes with the same name?
                object o = node[parts[i]];
                // The cast below succeeds only if the stored list really is an XMLNodeList.
                if (o is ArrayList) {
                    // save this list
                    list = (XMLNodeList)o;

                    // set this flag so next iteration we jump into a specific
                    // node in the list
                    isList = true;
                }
                else {
                    return o; // return the node
                }
            }
        }

        // if we are in list mode then return the list, otherwise
        // a non-list node
        return isList ? list : (object)node;
    }
}
