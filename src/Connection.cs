/*
 * Links two Node objects as the ends of a connection and mirrors their transforms onto the
 * ConnectionBehaviour that draws it. The nodes are serialized but the game object is not, so after
 * loading, gameObject must be assigned again before setOrigin or setDestination run, since both
 * read it.
 */
using UnityEngine;


[System.Serializable]
public class Connection
{
    [System.NonSerialized]
    public GameObject gameObject;
    [SerializeField]
    public Node origin;
    [SerializeField]
    public Node destination;

    // Constructor
    public Connection(GameObject go, Node o, Node d)
    {
        this.origin = o;
        this.destination = d;
        this.gameObject = go;
        // go must carry a ConnectionBehaviour; a null node leaves that end's transform null, which
        // stops the line from being drawn.
        ConnectionBehaviour conn = this.gameObject.GetComponent<ConnectionBehaviour>();
        if( o != null)
            conn.origin = o.GetGameObject().transform;
        else
            conn.origin = null;
        if (d != null)
            conn.destination = d.GetGameObject().transform;
        else
            conn.destination = null;
    }

    // Sets the origin node of the connection
    public void setOrigin(Node o)
    {
        this.origin = o;
        ConnectionBehaviour conn = this.gameObject.GetComponent<ConnectionBehaviour>();
        if (o != null)
            conn.origin = o.GetGameObject().transform;
        else
            conn.origin = null;
    }

    // Sets the destination node of the connection
    public void setDestination(Node d)
    {
        this.destination = d;
        ConnectionBehaviour conn = this.gameObject.GetComponent<ConnectionBehaviour>();
        if (d != null)
            conn.destination = d.GetGameObject().transform;
        else
            conn.destination = null;
    }

  
}
