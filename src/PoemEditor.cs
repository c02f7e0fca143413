using UnityEngine;

/// <summary>
/// Keyboard editing of the poem in Edit and New modes: Shift+N adds a node; with a node selected,
/// Return edits its text, Delete removes it and C starts a connection that a click on another node
/// finishes.
/// </summary>
public class PoemEditor : MonoBehaviour
{
    public static PoemEditor instance;

    public enum EditorModes { Sleep, NodeEdit, NodeCreate };
    public EditorModes mode = EditorModes.Sleep;

    // Position of the "|" cursor within the edited node's text
    public int cursorPosition;
    public float cursorBlinkTime = 0.5f;

    private Node editedNode;
    private Connection newConnection;
    private float lastBlink;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (Brains.brain.getMode() != Brains.Mode.Edit && Brains.brain.getMode() != Brains.Mode.New)
        {
            return;
        }

        switch (mode)
        {
            case EditorModes.Sleep:
                Node selected = Brains.brain.selected;
                if (Input.GetKeyUp("n") && Brains.brain.shift)
                {
                    Node node = Brains.brain.GetCurrentPoem().AddNode(Brains.brain.CreateNode());
                    Brains.brain.ClearSelection();
                    Brains.brain.SelectNode(node);
                }
                else if (selected != null && Input.GetKeyDown("return"))
                {
                    // Key down, so the key up that follows a commit by Return does not edit again
                    editedNode = selected;
                    cursorPosition = selected.getText().Length;
                    editedNode.SetCursor(true);
                    lastBlink = Time.time;
                    mode = EditorModes.NodeEdit;
                }
                else if (selected != null && Input.GetKeyDown("delete"))
                {
                    selected.ClearConnections();
                    Brains.brain.GetCurrentPoem().RemoveNode(selected);
                    Brains.brain.ClearSelection();
                }
                else if (selected != null && Input.GetKeyDown("c"))
                {
                    // The destination is set by a click on another node
                    newConnection = Brains.brain.CreateConnection(selected, null);
                    mode = EditorModes.NodeCreate;
                }
                break;

            case EditorModes.NodeEdit:
                foreach (char c in Input.inputString)
                {
                    if (c == '\b')
                    {
                        if (cursorPosition > 0)
                        {
                            cursorPosition--;
                            editedNode.SetText(editedNode.getText().Remove(cursorPosition, 1));
                            editedNode.SetCursor(true);
                        }
                    }
                    else if (c == '\n' || c == '\r')
                    {
                        commitNode();
                        return;
                    }
                    else
                    {
                        input(c.ToString());
                    }
                }
                if (Input.GetKeyDown("left") && cursorPosition > 0)
                {
                    cursorPosition--;
                    editedNode.SetCursor(true);
                }
                if (Input.GetKeyDown("right") && cursorPosition < editedNode.getText().Length)
                {
                    cursorPosition++;
                    editedNode.SetCursor(true);
                }
                if (Time.time > lastBlink + cursorBlinkTime)
                {
                    editedNode.ToggleCursor();
                    lastBlink = Time.time;
                }
                break;

            case EditorModes.NodeCreate:
                if (Input.GetMouseButtonDown(0))
                {
                    // Its own ray from the mouse, as MouseHandler casts one
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, Brains.brain.config.pickingRayLength))
                    {
                        Transform hitTransform = hit.collider.transform.parent != null ? hit.collider.transform.parent : hit.collider.transform;
                        NodeBehaviour nodeBehaviour = hitTransform.GetComponent<NodeBehaviour>();
                        if (nodeBehaviour != null && nodeBehaviour.nodeId != newConnection.origin.getUID())
                        {
                            newConnection.setDestination(Brains.brain.GetNodeWithID(nodeBehaviour.nodeId));
                            Brains.brain.GetCurrentPoem().AddConnection(newConnection);
                            newConnection = null;
                            sleep();
                        }
                    }
                }
                break;
        }
    }

    // Inserts s at the cursor of the node being edited
    public void input(string s)
    {
        editedNode.SetText(editedNode.getText().Insert(cursorPosition, s));
        cursorPosition += s.Length;
        editedNode.SetCursor(true);
    }

    public void commitNode()
    {
        editedNode.SetCursor(false);
        editedNode = null;
        sleep();
    }

    // Drops the connection started with C, before it reached a destination
    public void cancelConnection()
    {
        if (newConnection != null)
        {
            Destroy(newConnection.gameObject);
            newConnection = null;
        }
    }

    public void sleep()
    {
        mode = EditorModes.Sleep;
    }
}
