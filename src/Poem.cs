using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serialized whole by DataAccessLayer; all field types must pass its type binder.
/// </summary>
[System.Serializable]
public class Poem
{

    // Poem has several collections of objects
    public List<Node> nodes;
    public List<Connection> connections;
    public int year;
    public string author;
    public string title;
    public string rootNodeId;
    public Configuration conf;
    public bool locked;

    /* Constructors */

    public Poem()
    {
        this.nodes = new List<Node>();
        this.connections = new List<Connection>();
        this.title = "untitled";
        conf = null;
        this.locked = false;

    }

    public Poem(List<Node> n, List<Connection> c)
    {
        this.nodes = n;
        this.connections = c;
        this.title = "untitled";
        conf = null;
        this.locked = false;
    }

    /// <summary>
    /// Leaves locked at its default, false.
    /// </summary>
    public Poem(string t, List<Node> n, List<Connection> c)
    {
        this.nodes = n;
        this.connections = c;
        this.title = t;
        conf = null;
    }

    // Sets the configuration of the poem
    public void setConfig(Configuration config)
    {
        this.conf = config;
    }

    // Adds a node to the Poem object, root node is the first node always
    public Node AddNode(Node node)
    {
        this.nodes.Add(node);

        // Only the first node added becomes root; removing it does not pick a new one.
        if (nodes.Count == 1)
        {
            setRootNode(nodes[0]);
        }
        return node;
    }

    
    public Connection AddConnection(Connection conn)
    {
        this.connections.Add(conn);
        return conn;
    }

    // Remove Node from the poem
    public void RemoveNode(Node node)
    {
        this.nodes.Remove(node);
        // Does not remove the node's connections; call Node.ClearConnections first, or they keep
        // pointing at a destroyed object.
        Object.Destroy(node.GetGameObject());
    }


    // Remove Connection from the poem
    public void RemoveConnection(Connection conn)
    {
        this.connections.Remove(conn);
        Object.Destroy(conn.gameObject);
    }


    // Returns a random node
    public Node GetRandomNode()
    {
        if (this.nodes.Count > 0)
        {
            int rand = Random.Range(0, this.nodes.Count);
            return this.nodes[rand];
        }

        return null;
    }

    
    // Loads a list of Nodes from the deserialized file the poem contains
    public void LoadNodes(List<Node> n)
    {
        // Replaces the list reference, so the caller's list and the poem share it.
        this.nodes = n;
    }

     // Loads a list of Connections from the deserialized file the poem contains
    public void LoadConnections(List<Connection> c)
    {
        this.connections = c;
    }

    public Node getNode(string uid)
    {
        foreach(Node n in nodes)
        {
            if(uid == n.getUID())
            {
                return n;
            }
        }

        return null;
    }

    public void setRootNode(Node n)
    {
        if(n != null)
        {
            // The previous root's marker is hidden first, so only one node shows the root
            // animation.
            if(rootNodeId != null)
            {
                Node prevRoot = getNode(this.rootNodeId);
                if(prevRoot != null)
                {
                    NodeBehaviour behaviour = prevRoot.GetGameObject().GetComponent<NodeBehaviour>();
                    behaviour.rootNodeAnimation.SetActive(false);
                }
            }

            this.rootNodeId = n.getUID();
            NodeBehaviour rootBehaviour = n.GetGameObject().GetComponent<NodeBehaviour>();
            rootBehaviour.rootNodeAnimation.SetActive(true);
        }
    }

    // Remove all nodes and connections
    public void Clear()
    {
        // Destroy all gameObjects and lazily clear variables
        foreach (Connection c in this.connections)
        {
            Object.Destroy(c.gameObject);
            // Ends are set to null so released connections no longer reference nodes.
            c.origin = null;
            c.destination = null;
        }

        foreach (Node n in this.nodes)
        {
            Object.Destroy(n.GetGameObject());
        }

        this.nodes = new List<Node>();
        this.connections = new List<Connection>();

        // All configurations are the same (defaults) here
        // Placed here in case we include configurations for different poems
        this.conf = Brains.brain.config.getConfigurationObject();
    }
}
