/*
 * Holds a piece of text plus a GUID string, and keeps a linked scene object's NodeBehaviour
 * showing that text and carrying that GUID as nodeId, which is how clicked objects are mapped back
 * to nodes. Only the text and UID are serialized, so after loading, SetGameObject relinks the node
 * to a scene object. The cursor methods change only the shown text, never the stored text, and the
 * connection methods scan the current poem held by Brains, matching by UID.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

[System.Serializable]
public class Node
{
    [System.NonSerialized]
    private GameObject gameObject;

    [System.NonSerialized]
    private bool cursor;

    [SerializeField]
    private string text;
    [SerializeField]
    private string UID;

    // Constructor
    public Node(GameObject g)
    {
        this.gameObject = g;
        this.SetText("");
        this.UID = Guid.NewGuid().ToString();
        NodeBehaviour behaviour = this.gameObject.GetComponent<NodeBehaviour>();
        behaviour.nodeId = this.UID;
        cursor = false;
    }

    public Node(GameObject g, string text)
    {
        this.gameObject = g;
        this.SetText(text);
        this.UID = Guid.NewGuid().ToString();
        NodeBehaviour behaviour = this.gameObject.GetComponent<NodeBehaviour>();
        behaviour.nodeId = this.UID;
        this.cursor = false;
    }

    // Toggles the "|" style cursor within the text string

    public void ToggleCursor()
    {
        SetCursor(!this.cursor);
    }

    public void SetCursor(bool val)
    {
        if (val == true)
        {
            // cursorPosition must lie between 0 and the text length or Substring throws; with text
            // "rose" and position 2 the shown text becomes "ro|se".
            string displayText = this.text.Substring(0, PoemEditor.instance.cursorPosition) + "|" + this.text.Substring(PoemEditor.instance.cursorPosition);
            SetDisplayText(displayText);
        }
        else
        {
            SetDisplayText(this.text);
        }
        this.cursor = val;
    }

    // Setter functions

    public void SetGameObject(GameObject g)
    {
        this.gameObject = g;
        // Pushing the stored text and UID onto the new object's NodeBehaviour makes it show this
        // node and map back to it.
        SetText(this.text);
        NodeBehaviour behaviour = this.gameObject.GetComponent<NodeBehaviour>();
        behaviour.nodeId = this.UID;
    }

    // Getter functions

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void SetText(string text)
    {
        this.text = text;
        if (this.gameObject != null)
        {
            NodeBehaviour behaviour = this.gameObject.GetComponent<NodeBehaviour>();
            behaviour.updateText(text);
        }
    }
    public void SetDisplayText(string text)
    {
        if (this.gameObject != null)
        {
            NodeBehaviour behaviour = this.gameObject.GetComponent<NodeBehaviour>();
            behaviour.updateText(text);
        }
    }

    // Removes all connections related to this node
    public void ClearConnections()
    {
        // The connections are copied to an array first because RemoveConnection removes from this
        // same list, and changing a List during a foreach over it throws.
        Connection[] connections = new Connection[Brains.brain.GetCurrentPoem().connections.Count];
        Brains.brain.GetCurrentPoem().connections.CopyTo(connections);
        foreach (Connection connection in connections)
        {
            if (connection.origin.getUID() == this.getUID() || connection.destination.getUID() == this.getUID())
            {
                Brains.brain.GetCurrentPoem().RemoveConnection(connection);
            }
        }
    }

    // Returns connections related to this node
    public List<Connection> GetConnections()
    {
        List<Connection> connections = new List<Connection>();
        foreach (Connection connection in Brains.brain.GetCurrentPoem().connections)
        {
            // A connection counts if this node is at either end, compared by UID rather than by
            // reference.
            if (connection.origin.getUID() == this.getUID() || connection.destination.getUID() == this.getUID())
            {
                connections.Add(connection);
            }
        }
        return connections;
    }

    public string getText()
    {
        return this.text;
    }

    public string getUID()
    {
        return this.UID;
    }
}
