using System.Collections;

// Extends the ArrayList to contain Nodes.
public class XMLNodeList : ArrayList {
    public XMLNodeList() {
    }

   // Removes the last element from the List and returns it. 
    public XMLNode Pop() {
        // An empty list throws ArgumentOutOfRangeException.
        XMLNode node = null;
        node = (XMLNode)this[Count - 1];
        Remove(node);
        return node;
    }

    // Adds a Node to the end of the List and returns the number in the List.
    public int Push(XMLNode item) {
        Add(item);
        return Count;
    }
}
