using UnityEngine;
using UnityEngine.EventSystems;

// Handles physical interations in the 3D space
public class MouseHandler : MonoBehaviour
{
    public GameObject cameraObject;
    public float dragDetectionDelay;
    public float dragDistanceThreshold;
    public float cameraSpeed; // Velocity of camera motion while dragging the mouse
    private Rigidbody camRB;
    private Vector3 camOrigin;

    private GameObject dragObject;

    // World-interaction vars
    private bool drag;
    private bool dragRight; // True while right mouse button is being held (used for rotating scene)
    private float downTime;
    private Vector3 dragPosition;

    // Object interacted with modes
    const int NODE = 1;
    const int CONNECTION = 2;
    const int BACKGROUND = 3;
    const int NOTHING = 0;
    int mode; 

    void Start()
    {
        camRB = cameraObject.GetComponent<Rigidbody>();
        camOrigin = cameraObject.transform.position;

    }

    // Handles node dragging
    void Drag()
    {
        // Mouse's motion
        Vector3 direction = Input.mousePosition - dragPosition;

        // Forces come from the mouse movement since the last frame in screen pixels, so faster
        // motion pushes harder.
        switch (mode)
        {
            // Node mode
            case NODE:
                // Multiplied by a constant to push harder when dragging
                // This is so that the rigidbody drag is kept fixed and dragging feels approriate (varies with node distance from camera)
                Cursor.visible = false;
                dragObject.GetComponent<Rigidbody>().AddForce(direction * Brains.brain.config.dragMultiplier);

                if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
                {
                    // While a node is held, the wheel moves it along world z, opposite to the
                    // camera scroll sign.
                    dragObject.GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -Brains.brain.config.dragMultiplier * 10));
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
                {
                    dragObject.GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, Brains.brain.config.dragMultiplier * 10));
                }
                break;

            case CONNECTION:
                break;

            // Background dragging
            case BACKGROUND:
                Cursor.visible = false;
                // The camera moves opposite to the mouse, so the view follows the grab.
                camRB.AddForce(-direction * cameraSpeed);

                if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
                {
                    camRB.AddForce(new Vector3(0, 0, Brains.brain.config.cameraScrollSpeed));
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
                {
                    camRB.AddForce(new Vector3(0, 0, -Brains.brain.config.cameraScrollSpeed));
                }
               
                break;
            case NOTHING:
                break;
        }
        // Taking the reference point after the force keeps each frame's movement incremental.
        dragPosition = Input.mousePosition;
    }

    // Start rotating the scene
    void ClickDownRight()
    {
        downTime = Time.time;
        dragRight = true;
        dragPosition = Input.mousePosition;
    }

    // Stop rotating the scene
    void ClickUpRight()
    {
        dragRight = false;
    }

    // Rotate the scene (this entire thing)
    void DragRight()
    {
        Vector3 direction = Input.mousePosition - dragPosition;
        dragPosition = Input.mousePosition;

        // Only the sign of the horizontal movement matters; each frame rotates by one fixed step
        // either way.
        if (direction.x > 0f)
        {
            Brains.brain.rotateRight();
        }
        else if (direction.x < 0f)
        {
            Brains.brain.rotateLeft();
        }
    }

    // Mouse click detector (Left mouse button)
    void ClickDown()
    {
        downTime = Time.time;
        drag = true;
        dragPosition = Input.mousePosition;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // Fires out a ray ahead of the mouse's position
        if (Physics.Raycast(ray, out hit, Brains.brain.config.pickingRayLength))
        {
            GameObject hitObject;

            // Hits the actual text object within its parent holder
            if (hit.collider.gameObject.transform.parent != null)
            {
                // Colliders sit on a child such as the text, so the parent holds the tag; a
                // collider with no parent is used as is.
                hitObject = hit.collider.gameObject.transform.parent.gameObject;
            }
            else
            {
                hitObject = hit.collider.gameObject;
            }

            // Sets mode based on node type
            if (hitObject.CompareTag("Node"))
            {
                mode = NODE;
                dragObject = hitObject;

            }
            else if (hitObject.CompareTag("Connection"))
            {
                mode = CONNECTION;
                dragObject = hitObject;
            }
            else
            {
                mode = NOTHING;
            }
        }
        else
        {
            mode = BACKGROUND;
        }
    }

    // Mouse click up detector (Left mouse button)
    void ClickUp()
    {
        Cursor.visible = true;
        // Presses longer than the delay count as drags and do nothing on release; shorter presses
        // count as clicks.
        if(Time.time > downTime + dragDetectionDelay)
        {
            // Was dragging
            drag = false;
            mode = NOTHING;

        }
        else
        {
            // Was clicking
            drag = false;

            switch (mode)
            {
                case NODE:
                    /* If we are in editting mode, we will be selecting the node (this is to check for errors
                     * in an earlier implementation we could create nodes using this click method)
                     * 
                     * Current implementation of node creation is by clicking the button in the ui settings after a text has been placed in the inputfield */

                    if (PoemEditor.instance.mode != PoemEditor.EditorModes.NodeCreate)
                    {
                        Brains.brain.ClearSelection();
                        NodeBehaviour nodeBehaviour = dragObject.GetComponent<NodeBehaviour>();
                        Node node = Brains.brain.GetNodeWithID(nodeBehaviour.nodeId);
                        
                        // Sanity check
                        if(node != null)
                        {
                            Brains.brain.SelectNode(node);
                            if (Brains.brain.getMode() == Brains.Mode.Edit || Brains.brain.getMode() == Brains.Mode.New)
                            {
                                UIController.instance.ShowEdittingHints(true);
                            }
                        }
                        else
                        {
                            Debug.LogError("The node you are trying to select does not exist in the poem.");
                        }
                        
                    }
                    else
                    {
                        Debug.Log("Canceled click.");
                    }
                    break;
                case CONNECTION:
                    /* Again, here we use to create connections by clicking (That is in earlier implementation)
                     * Currently, we create connections by clicking down on a node, dragging the line towards another node while still holding
                     * the mouse button, then releasing (ClickDown on node1, ClickUp on node2)
                     * 
                     * If we click up on a connection, we just select it */

                    if (Brains.brain.mode == Brains.Mode.Edit || Brains.brain.mode == Brains.Mode.New)
                    {
                        Brains.brain.ClearSelection();
                        Connection connection = Brains.brain.getConnectionWithGameObject(dragObject);
                        // Sanity check
                        if (connection != null)
                        {
                            Brains.brain.SelectConnection(connection);
                            if (Brains.brain.getMode() == Brains.Mode.Edit || Brains.brain.getMode() == Brains.Mode.New)
                            {
                                UIController.instance.ShowEdittingHints(true);
                            }
                        }
                        else
                        {
                            Debug.LogError("The connection you are trying to select does not exist in the poem.");
                        }

                    }
                    break;
                case BACKGROUND:
                    // If we are editting (inputting) a node, we save by clicking on the background

                    if (PoemEditor.instance.mode == PoemEditor.EditorModes.NodeEdit)
                    {
                        PoemEditor.instance.commitNode();
                    }

                    // If we are in create mode, we cancel the previous script actions
                    if (PoemEditor.instance.mode == PoemEditor.EditorModes.NodeCreate)
                    {
                        PoemEditor.instance.cancelConnection();
                        PoemEditor.instance.sleep(); // We stop the editor from doing anything until the cameranavigation is complete
                    }
                    
                    
                    // Bounce the camera back to its original position
                    if (Brains.brain.selectedNode != null)
                    {
                        CameraNavigation.instance.bounceBack();
                    }

                    // Runs after the editor has committed or cancelled its node, so that work
                    // applies to the current selection before it is cleared.
                    Brains.brain.ClearSelection();

                    Brains.brain.StopNavigation();

                    if (Brains.brain.getMode() == Brains.Mode.Edit || Brains.brain.getMode() == Brains.Mode.New)
                    {
                        UIController.instance.ShowEdittingHints(false);
                    }

                    break;
            }
            mode = NOTHING;
 
        }
    }

    void Update()
    {
        // If we are allowed to perfom physical interations
        if(Brains.brain.getMode() != Brains.Mode.UI)
        {

            // If the left mouse button is down, we drag
            if (drag)
            {
                Drag();
            }

            // If the right mouse button is down, we rotate
            if (dragRight)
            {
                // Forces are switched off while rotating so nodes don't drift as the view turns,
                // and back on once rotation ends.
                Brains.brain.temporaryForceDisable(true);
                DragRight();
            }
            else 
            {
                if (Brains.brain.tempForceDisable)
                    Brains.brain.temporaryForceDisable(false);
            }

            // Dragging in general, mouse scroll wheel moves the camera forward/backwards
            if (!drag)
            {
                if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
                {
                    camRB.AddForce(new Vector3(0, 0, Brains.brain.config.cameraScrollSpeed));
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
                {
                    camRB.AddForce(new Vector3(0, 0, -Brains.brain.config.cameraScrollSpeed));
                }
            }

            // Ensures that left mouse clicks are not passed onto the game world if they are hovering over a UI element
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) // 0 == LeftMouseButtonClick
            {
                ClickDown();
            }
            // A press that began in the world ends on release, even over a UI element.
            if (Input.GetMouseButtonUp(0) && (drag || !EventSystem.current.IsPointerOverGameObject())) // 0 == LeftMouseButtonClick
            {
                ClickUp();
            }

            // Always check for rotating the scene (right mouse button)
            if (Input.GetMouseButtonDown(1))
            {
                ClickDownRight();
            }
            if (Input.GetMouseButtonUp(1))
            {
                ClickUpRight();
            }
        }
    }
}
