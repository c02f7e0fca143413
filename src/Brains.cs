/*
 * Keeps one persistent controller for a graph of text nodes and their connections, running the
 * poem's physics, input, selection and loading. Awake builds an empty poem and the settings, and
 * hooks scene loads so colours are reapplied. Load starts a coroutine that reads a poem file,
 * shows credits, then spawns node and connection objects one per frame. Only when that coroutine
 * ends does isPoemReady let FixedUpdate pull connected nodes together and spin them around the
 * vertical axis. Update and OnGUI turn keys into mode changes, panels, saving, playlist control
 * and arrow-key walks along connections, while other scripts reach the instance through the static
 * brain field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Brains : MonoBehaviour, IColorReceiver
{
    /// <summary>
    /// The single kept instance, set in Awake and read by other scripts and by this class itself.
    /// </summary>
    public static Brains brain;

    Transform grabbed;
    int grabLayerMask;
    Vector3 grabOffset;

    /// <summary>
    /// Menu is the starting state; Edit and New allow the save panel, Tab for settings and
    /// Backspace deletion, while Show allows the navigation and playlist keys.
    /// </summary>
    public enum Mode { New, Edit, Show, Menu, UI };
    Poem poem;
    public Mode mode = Mode.Menu;

    public ConfigLoader config;
    
    /// <summary>
    /// Cleared by Load and set true only at the very end of _Load.
    /// </summary>
    public bool isPoemReady = false; //used to block updates until we are ready 

    bool playlistMode = false;
    /// <summary>
    /// Snapshot of saved poem names taken when playlist mode is turned on; poems saved later are
    /// only seen after it is turned on again.
    /// </summary>
    string[] allPoems;
    /// <summary>
    /// Index of the next poem Play will load; wrapped to 0 before use, not after.
    /// </summary>
    int currentPlaylistPoem;
    /// <summary>
    /// Coroutine handles are kept so that starting either again can stop the running one first.
    /// </summary>
    Coroutine playlist;
    Coroutine loading;
    public string newNodeText = "New node.";

    // Code smells
    public GameObject selectedNode;
    public GameObject connectionPrefab;
    public GameObject nodePrefab;
    public bool forcesActive = true;
    /// <summary>
    /// Value forcesActive had before temporaryForceDisable(true) switched forces off; restored when
    /// it is released.
    /// </summary>
    public bool forcesActiveCache = true;
    public Node selected;
    /// <summary>
    /// Highlighted connection; ClearSelection resets it together with selected, selectedNode and
    /// isSelected.
    /// </summary>
    Connection selectedConnection;
    public bool isSelected = false;

    /// <summary>
    /// Frame number of the last OnGUI pass that ran its body.
    /// </summary>
    int lastFrameGUIHandled = 0;

    // Rotation variables
    public bool rotation = false;
    public float timeToRotate;
    /// <summary>
    /// Time.time when a key was last held; automatic rotation starts timeToRotate seconds after it.
    /// </summary>
    float lastInput = 0;

    // UI navigation mode
    public bool navigation;
    /// <summary>
    /// Index into target.GetConnections() of the highlighted connection while navigating.
    /// </summary>
    public int navigatorIndex = 0;
    /// <summary>
    /// Node currently visited during arrow-key navigation.
    /// </summary>
    public Node target;

    // For demos
    public bool tempForceDisable = false;

    //For shift+n
    public bool shift = false;

    //Credits
    public float creditsTime = 3f;

    /// <summary>
    /// Set when Tab shows the settings panel.
    /// </summary>
    public bool configMenu = false;

    /// <summary>
    /// Destroy is deferred until after the current update loop, so a duplicate still runs the rest
    /// of Awake; the brain == this test further down keeps it from adding a second sceneLoaded
    /// handler.
    /// </summary>
    public void Awake()
    {
        // Assert singleton
        if (brain == null)
        {
            brain = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        List<Node> nodes = new List<Node>();
        List<Connection> connections = new List<Connection>();
        poem = new Poem(nodes, connections);

        ClearSelection();

        // Any exception while reading or parsing config.json falls back to the built-in defaults
        // of the parameterless constructor.
        try
        {
            config = new ConfigLoader("config.json");
        }
        catch(Exception)
        {
            config = new ConfigLoader();
            Debug.Log("Error loading configuration.");
        }


        // Gives the empty poem a snapshot of the settings from the start.
        poem.setConfig(config.getConfigurationObject());

        // Colours are reapplied after every scene load, because the camera and nodes in the new
        // scene start with their own colours. Only the kept instance subscribes.
        if (brain == this)
            SceneManager.sceneLoaded += (a, b) => { SetBackgroundColor(); SetTextColor(); };

        isPoemReady = false;

        
    } // Awake

    public void setMode(Mode m)
    {
        mode = m;
    }

    public Mode getMode()
    {
        return mode;
    }
    /// <summary>
    /// Turning playlist mode on takes a fresh list of saved poems and starts again from the first,
    /// stopping a loop that is still in its wait; turning it off only clears the flag, and the
    /// running loop ends after its current wait.
    /// </summary>
    public void SetPlaylistMode(bool value)
    {
        playlistMode = value;
        if (playlistMode)
        {
            allPoems = DataAccessLayer.GetSavedPoems().ToArray();
            currentPlaylistPoem = 0;
            if (playlist != null)
                StopCoroutine(playlist);
            playlist = StartCoroutine(Play());
        }
    }

    /// <summary>
    /// Loads one poem per pass, wrapping to the first after the last, until playlistMode is false.
    /// StartCoroutine runs _Load up to its first yield at once, so the poem's own settings are
    /// already applied when the wait reads secondsPerPoem. The credits fade and creditsTime happen
    /// inside that wait.
    /// </summary>
    private IEnumerator Play()
    {
        while (playlistMode)
        {
            if (currentPlaylistPoem >= allPoems.Length)
            {
                currentPlaylistPoem = 0;
            }
            Load(allPoems[currentPlaylistPoem]);
            currentPlaylistPoem++;
            yield return new WaitForSeconds(this.config.secondsPerPoem);
        }
    }

    /// <summary>
    /// Runs after Awake; the idle delay is read from the settings only here, so later changes to
    /// secondsToRotateMode do not reach timeToRotate.
    /// </summary>
    public void Start()
    {
        mode = Mode.Menu;
        timeToRotate = config.secondsToRotateMode;

        
        SetBackgroundColor();
    }

    /// <summary>
    /// The menu keeps its own camera colour; in every other mode the configured background goes to
    /// the main camera.
    /// </summary>
    public void SetBackgroundColor()
    {
        if(mode != Mode.Menu)
            Camera.main.backgroundColor = config.backgroundColor;
    }


    /// <summary>
    /// Asks each node's NodeBehaviour to refresh its colour; connections are not touched here.
    /// </summary>
    public void SetTextColor()
    {
        foreach (Node node in poem.nodes)
        {
            NodeBehaviour node_behaviour = node.GetGameObject().GetComponent<NodeBehaviour>();
            node_behaviour.UpdateColor();
        }
    }

    /// <summary>
    /// Physics step, skipped while isPoemReady is false, which covers the whole time _Load is still
    /// creating node objects.
    /// </summary>
    public void FixedUpdate()
    {
        if (Brains.brain.isPoemReady)
        {
            if (forcesActive) // Apply forces each connection ridge applying forces.
            {
                foreach (Connection con in poem.connections)
                {
                    // The pull is the origin-minus-destination vector itself, so it grows with
                    // distance like a spring: two nodes 10 units apart with a multiplier of 0.2
                    // each get a force of 2 toward the other, equal and opposite.
                    Vector3 force = con.origin.GetGameObject().transform.position - con.destination.GetGameObject().transform.position;
                    con.destination.GetGameObject().GetComponent<Rigidbody>().AddForce(force * config.connectionAtractionMultiplier);
                    con.origin.GetGameObject().GetComponent<Rigidbody>().AddForce(-force * config.connectionAtractionMultiplier);
                }
            }

            if (rotation)
            {
                foreach (Node node in poem.nodes)
                {
                    GameObject node_go = node.GetGameObject();
                    Vector3 node_pos = node_go.transform.position;

                    // (z, 0, -x) is perpendicular to the node's horizontal position, so the push
                    // is tangent to a circle around the world Y axis; a node at (1, 0, 0) gets (0,
                    // 0, -1) times spinSpeed. Normalising gives every node the same push whatever
                    // its radius.
                    Vector3 rot_force = new Vector3(node_pos.z, 0, -node_pos.x);
                    rot_force.Normalize();
                    rot_force *= config.spinSpeed;

                    node_go.GetComponent<Rigidbody>().AddForce(rot_force);
                }

            }

        } // if(isPoemReady)

    } // FixedUpdate

    /// <summary>
    /// Plain average of node positions with equal weight, used as the pivot of the manual
    /// rotations.
    /// </summary>
    public Vector3 getCenterOfMass()
    {
        float node_count = poem.nodes.Count;
        float x = 0;
        float y = 0;
        float z = 0;
        foreach (Node node in poem.nodes)
        {
            GameObject node_go = node.GetGameObject();
            x += node_go.transform.position.x;
            y += node_go.transform.position.y;
            z += node_go.transform.position.z;
        }
        return new Vector3(x / node_count, y / node_count, z / node_count);
    }

    /// <summary>
    /// Moves nodes directly rather than through forces, one step per call, around a vertical axis
    /// through the centre of mass. The step is mouseSpinSpeed divided by the node's distance from
    /// the centre, so outer nodes move less: 0.4 at distance 2 gives 0.2. rotateRight is the same
    /// with the opposite sign.
    /// </summary>
    public void rotateLeft()
    {
        Vector3 center_of_mass = getCenterOfMass();
        foreach (Node node in poem.nodes)
        {
            GameObject node_go = node.GetGameObject();
            Vector3 dist_vect = center_of_mass - node_go.transform.position;
            Vector3 rot_force = new Vector3(dist_vect.z, 0, -dist_vect.x);

            float node_dist = dist_vect.magnitude;   // Distance  magnitude
            rot_force.Normalize();                  // Normalized vector
            rot_force *= config.mouseSpinSpeed/node_dist;    // Scalate for no distance and scalate for preference


            node_go.transform.position -= rot_force;
        }
    }

    public void rotateRight()
    {
        Vector3 center_of_mass = getCenterOfMass();
        foreach (Node node in poem.nodes)
        {
            GameObject node_go = node.GetGameObject();
            Vector3 dist_vect = center_of_mass - node_go.transform.position;
            Vector3 rot_force = new Vector3(dist_vect.z, 0, -dist_vect.x);

            float node_dist = dist_vect.magnitude;   // Distance  magnitude
            rot_force.Normalize();                  // Normalized vector
            rot_force *= config.mouseSpinSpeed/node_dist;    // Scalate for no distance and scalate for preference


            node_go.transform.position += rot_force;
        }
    }

    /// <summary>
    /// Same idea in the XY plane, turning around an axis parallel to Z through the centre, but
    /// every node moves a fixed mouseSpinSpeed regardless of distance; rotateDown subtracts instead
    /// of adding.
    /// </summary>
    public void rotateUp()
    {
        Vector3 center_of_mass = getCenterOfMass();
        foreach (Node node in poem.nodes)
        {
            GameObject node_go = node.GetGameObject();
            Vector3 dist_vect = center_of_mass - node_go.transform.position;
            Vector3 rot_force = new Vector3(dist_vect.y, -dist_vect.x, 0);
            
            rot_force.Normalize();                  // Normalized vector
            rot_force *= config.mouseSpinSpeed;    // Scalate for preference

            node_go.transform.position += rot_force;
        }
    }

    public void rotateDown()
    {
        Vector3 center_of_mass = getCenterOfMass();
        foreach (Node node in poem.nodes)
        {
            GameObject node_go = node.GetGameObject();
            Vector3 dist_vect = center_of_mass - node_go.transform.position;
            Vector3 rot_force = new Vector3(dist_vect.y, -dist_vect.x, 0);
            
            rot_force.Normalize();                  // Normalized vector
            rot_force *= config.mouseSpinSpeed;    // Scalate for preference

            node_go.transform.position -= rot_force;
        }
    }

    /// <summary>
    /// Moves the navigation focus to n: old highlights are cleared, n is selected and its first
    /// connection, if it has one, is highlighted.
    /// </summary>
    public void NavigateTo(Node n)
    {
        ClearSelection();
        target = n;
        navigatorIndex = 0;
        SelectNode(target);
        List<Connection> conns = target.GetConnections();
        if (navigatorIndex < conns.Count)
        {
            SelectConnection(conns[navigatorIndex]);
        }
    }

    /// <summary>
    /// Starts at the poem's root node when one is set, otherwise at a random node.
    /// </summary>
    public void StartNavigation()
    {
        if (poem.rootNodeId != null)
        {
            NavigateTo(poem.getNode(poem.rootNodeId));
        }
        else
        {
            NavigateTo(poem.GetRandomNode());
        }
        navigation = true;
    }

    /// <summary>
    /// Advances the highlight with wrap-around: with three connections, index 2 moves to 3, which
    /// is out of range, so it restarts at 0. A node without connections ends with nothing
    /// highlighted.
    /// </summary>
    public void SelectNextConnection()
    {   
        // Clean selection
        if (selectedConnection != null)
        {
            ConnectionBehaviour connectionComponent = selectedConnection.gameObject.GetComponent<ConnectionBehaviour>();
            connectionComponent.setSelected(false);
        }
        selectedConnection = null;

        // Select another one
        navigatorIndex ++;
        List<Connection> conns = target.GetConnections();
        if (navigatorIndex < conns.Count && navigatorIndex >= 0)
        {
            SelectConnection(conns[navigatorIndex]);
        }
        else // It overflows, restart it
        {
            navigatorIndex = 0;
            if (navigatorIndex < conns.Count && navigatorIndex >= 0)
            {
                SelectConnection(conns[navigatorIndex]);
            }
        }
    }

    /// <summary>
    /// Mirror of SelectNextConnection: index 0 moves to -1 and wraps to Count - 1, which is 2 with
    /// three connections; with none, Count - 1 is -1 and nothing is highlighted.
    /// </summary>
    public void SelectPreviousConnection()
    {   
        // Clean selection
        if (selectedConnection != null)
        {
            ConnectionBehaviour connectionComponent = selectedConnection.gameObject.GetComponent<ConnectionBehaviour>();
            connectionComponent.setSelected(false);
        }
        selectedConnection = null;

        // Select another one
        navigatorIndex --;
        List<Connection> conns = target.GetConnections();
        if (navigatorIndex < conns.Count && navigatorIndex >= 0)
        {
            SelectConnection(conns[navigatorIndex]);
        }
        else // It overflows, restart it
        {
            navigatorIndex = conns.Count-1;
            if (navigatorIndex < conns.Count && navigatorIndex >= 0)
            {
                SelectConnection(conns[navigatorIndex]);
            }
        }
    }

    /// <summary>
    /// Crosses the highlighted connection to whichever end is not the current node, so connections
    /// can be walked in either direction.
    /// </summary>
    public void FollowConnection()
    {
        if (navigation && selectedConnection != null && target != null)
        {
            if (selectedConnection.origin == target)
            {
                NavigateTo(selectedConnection.destination);
            }
            else
            {
                NavigateTo(selectedConnection.origin);
            }
        }
    }

    /// <summary>
    /// Resets the navigation fields; has no effect when navigation is already off.
    /// </summary>
    public void StopNavigation()
    {
        if (navigation)
        {
            navigation = false;
            selectedConnection = null;
            navigatorIndex = 0;
            target = null;
        }
    }

    /// <summary>
    /// Loads the menu scene; this object survives through DontDestroyOnLoad, and the sceneLoaded
    /// handler then runs with Menu mode, so the camera background is left alone.
    /// </summary>
    public void ExitToMenu()
    {
        // The playlist and a running load would go on into the menu on this kept object.
        SetPlaylistMode(false);
        if (loading != null)
            StopCoroutine(loading);
        Brains.brain.ClearPoem();
        setMode(Brains.Mode.Menu);
        SceneManager.LoadScene("Opening screen");
    }

    public void Update()
    {
        // In Edit or New, Escape asks about saving through the SaveConfirm panel, whose buttons
        // then call ExitToMenu; in other modes it leaves at once.
        if (Input.GetKeyUp("escape"))
        {
            if (brain.mode == Brains.Mode.Edit || brain.mode == Brains.Mode.New)
            {
                UIController.instance.ShowPanel(UIController.Panels.SaveConfirm, true);
            }
            else
            {
                ExitToMenu();
            }
        }

        if (Input.GetKeyDown("tab"))
        {
            if (mode == Brains.Mode.Edit || mode == Brains.Mode.New)
            {
                // The first Tab shows the settings panel, a later one hides all panels.
                if (!configMenu)
                {
                    UIController.instance.ShowPanel(UIController.Panels.Config, false);
                    configMenu = true;
                }
                else
                {
                    UIController.instance.HideAllPanels();
                }
            }
        }

        if (Input.GetKeyUp("n") && mode == Brains.Mode.Show)
        {
            StartNavigation();
        }

        // Only in Edit with the editor idle, so typing r into a node does not change the root.
        if (Input.GetKeyUp("r") && selectedNode != null && mode == Brains.Mode.Edit && PoemEditor.instance.mode == PoemEditor.EditorModes.Sleep)
        {
            poem.setRootNode(selected);
            Debug.Log("Selected root node");
        }

        // Ignored while node text is being edited so the letter can be typed; the p key below has
        // the same guard.
        if (Input.GetKeyUp("f") && PoemEditor.instance.mode != PoemEditor.EditorModes.NodeEdit)
        {
            forcesActive = !forcesActive;
        }

        if(Input.GetKeyUp("p") && PoemEditor.instance.mode != PoemEditor.EditorModes.NodeEdit && mode == Brains.Mode.Show)
        {
            SetPlaylistMode(!playlistMode);
            if (playlistMode)
            {
                Debug.Log("Entered playlist mode");
            }
            else
            {
                Debug.Log("Exited playlist mode.");
            }
        }

        if(Input.GetKeyUp("backspace"))
        {
            if (mode == Brains.Mode.Edit || mode == Brains.Mode.New)
            {
                if (selectedConnection != null)
                {
                    // ClearSelection nulls selectedConnection, so the connection is kept aside to
                    // still be passed to RemoveConnection.
                    Connection tmp = selectedConnection;
                    ClearSelection();
                    poem.RemoveConnection(tmp);
                }
            }
        }

        // Any held key restarts the idle timer and stops the automatic spin; with timeToRotate 10
        // and the last key at 5 s, rotation turns back on after 15 s.
        if (Input.anyKey)
        {
            lastInput = Time.time;
            rotation = false;
        }

        if (!rotation && Time.time > lastInput + timeToRotate)
        {
            rotation = true;
        }
        
        // Arrow navigation
        if (navigation)
        {
            // Up crosses the highlighted connection, Right and Left cycle through the current
            // node's connections.
            if (Input.GetKeyUp("up"))
            {
                FollowConnection();
            }
            if (Input.GetKeyUp("right"))
            {
                SelectNextConnection();
            }
            if (Input.GetKeyUp("left"))
            {
                SelectPreviousConnection();
            }
        }

    } // Update

    /// <summary>
    /// Turns forces off for a while and then restores the earlier setting. The cache is written
    /// only on the first true call, so repeated true calls do not store false: with forces on,
    /// true, true, false leaves forces on again.
    /// </summary>
    public void temporaryForceDisable(bool active)
    {
        if (active) 
        {
            if (!tempForceDisable)
            {
                forcesActiveCache = forcesActive;
                forcesActive = false;
            }
        }
        else
        {
            forcesActive = forcesActiveCache;
        }
        tempForceDisable = active;
    }

    /// <summary>
    /// OnGUI can run several times a frame, once per GUI event, so the frame counter lets the body
    /// run once per frame. Ctrl or Cmd with S opens the Save panel in Edit or New, with O opens the
    /// Load panel, and with V pastes the clipboard into the node being edited; S and O need the
    /// editor idle.
    /// </summary>
    public void OnGUI()
    {
        if (lastFrameGUIHandled != Time.frameCount)
        {
            lastFrameGUIHandled = Time.frameCount;
            Event ev = Event.current;
            // Handle save command
            if (Input.GetKeyUp("s"))
            {
                if (ev.command || ev.control)
                {
                    if (PoemEditor.instance.mode == PoemEditor.EditorModes.Sleep)
                    {
                        if (mode == Brains.Mode.Edit || mode == Brains.Mode.New)
                        {
                            UIController.instance.ShowPanel(UIController.Panels.Save, true);
                        }
                    }
                }
            }

            if (Input.GetKeyUp("o"))
            {
                if (ev.command || ev.control)
                {
                    if (PoemEditor.instance.mode == PoemEditor.EditorModes.Sleep)
                    {
                        UIController.instance.ShowPanel(UIController.Panels.Load, true);
                    }
                }
            }

            if (Input.GetKeyUp("v"))
            {
                if (ev.command || ev.control)
                {
                    if (PoemEditor.instance.mode == PoemEditor.EditorModes.NodeEdit)
                    {
                        string clipboard_content = GUIUtility.systemCopyBuffer;
                        PoemEditor.instance.input(clipboard_content);
                    }
                }
            }

            // Shift on the output indicates me if the last handled event state
            if (ev.shift)
            {
                shift = true;
            }
            else
            {
                shift = false;
            }
        } // GUI handled once per frame

    } // OnGUI

    /// <summary>
    /// Empties the poem and rereads config.json, falling back to defaults, so settings taken from a
    /// loaded poem or changed by sliders since the last saveAsDefault are dropped.
    /// </summary>
    public void ClearPoem()
    {
        poem.Clear();
        try
        {
            config = new ConfigLoader("config.json");
        }
        catch (Exception)
        {
            config = new ConfigLoader();
        }
    }

    /// <summary>
    /// Instantiates the connection prefab at the origin and wraps it together with both end nodes.
    /// </summary>
    public Connection CreateConnection(Node origin, Node destination)
    {
        GameObject conn_go = Instantiate(connectionPrefab, Vector3.zero, Quaternion.identity);
        Connection conn = new Connection(conn_go, origin, destination);
        return conn;
    }

    public Node CreateNode(string text)
    {
        // The integer overload of Random.Range excludes the maximum, so each coordinate is a whole
        // number from -10 to 9.
        Vector3 pos = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10));
        return CreateNode(text, pos);
    }

    public Node CreateNode(Vector3 position)
    {
        return CreateNode(newNodeText, position);
    }

    public Node CreateNode(string text, Vector3 position)
    {
        GameObject node_go = Instantiate(nodePrefab, position, Quaternion.identity);
        Node node = new Node(node_go, text);
        return node;
    }

    public Node CreateNode()
    {
        return CreateNode(newNodeText);
    }

    /// <summary>
    /// Copies the live settings into the poem first so the saved file carries the current slider
    /// and colour values.
    /// </summary>
    public void Save()
    {
        poem.setConfig(brain.config.getConfigurationObject());
        DataAccessLayer.SavePoem(poem);
    }

    /// <summary>
    /// isPoemReady is cleared at once so FixedUpdate stops applying forces while the coroutine
    /// rebuilds the scene. A load still running is stopped first, as both would share poem.
    /// </summary>
    public void Load(string filename)
    {
        isPoemReady = false;
        if (loading != null)
            StopCoroutine(loading);
        loading = StartCoroutine(_Load(filename));
    }

    /// <summary>
    /// ClearPoem runs first, so a poem without its own settings is shown with config.json values.
    /// Everything up to the first yield runs inside Load itself, so the poem data and its settings
    /// are in place before Load returns.
    /// </summary>
    public IEnumerator _Load(string filename)
    {
        ClearPoem();

        poem = DataAccessLayer.LoadPoem(filename);

        Debug.Log("Loaded poem " + poem.title + " By " + poem.author + ", " + poem.year);

        if(poem.conf != null)
        {
            config.setConfigurationObject(poem.conf);
            SetBackgroundColor();

            // These sliders should be a fixed number for all poems.
            GameObject[] sliders = GameObject.FindGameObjectsWithTag("Slider");
            foreach(var slider in sliders)
            {
                // Each tagged slider rereads its value so it shows the settings just taken from
                // the poem.
                slider.GetComponent<SliderInit>().updateValue();
            }
        }

        UIController.instance.resetCreditsFader();
        UpdateCredits();
        UIController.instance.HideAllPanels();
        UIController.instance.ShowPanel(UIController.Panels.Credits, true);

        // fadeInCredits is called with 0.01 once per frame until it returns false; the fade-out
        // below works the same way.
        while (UIController.instance.fadeInCredits(.01f))
        {
            yield return null;
        }

        yield return new WaitForSeconds(creditsTime);

        while (UIController.instance.fadeOutCredits(.01f))
        {
            yield return null;
        }

        UIController.instance.HideAllPanels();

        foreach (Node n in poem.nodes)
        {
            // Node objects appear near the origin, within one unit on each axis, one per frame.
            Vector3 position = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            var go = Instantiate(nodePrefab, position, Quaternion.identity);

            //Originally these where set in Node() constructor, now
            //they are set after the constructor has been called
            //so that we can have a data only Node instances
            n.SetGameObject(go);

            yield return null;
        }

        foreach (Connection c in poem.connections)
        {
            var go = Instantiate(connectionPrefab, Vector3.zero, Quaternion.identity);

            c.gameObject = go;

            // Endpoints are looked up again by UID so the connection refers to the instances in
            // poem.nodes that just received game objects.
            c.origin = poem.getNode(c.origin.getUID());
            c.destination = poem.getNode(c.destination.getUID());

            ConnectionBehaviour cb = go.GetComponent<ConnectionBehaviour>();
            // The behaviour is given both node transforms to follow.
            cb.origin = c.origin.GetGameObject().transform;
            cb.destination = c.destination.GetGameObject().transform;

            yield return null;
        }

        // A poem without a root uses its first node.
        if (poem.rootNodeId == null)
        {
            poem.setRootNode(poem.nodes[0]);
        }
        else
        {
            poem.setRootNode(poem.getNode(poem.rootNodeId));
        }

        // From here on FixedUpdate applies forces.
        isPoemReady = true;
        Debug.Log("Poem ready.");
    }

    /// <summary>
    /// Builds the author line from whichever parts are present: author and year joined by a comma,
    /// either one alone, or empty; a year of 0 or less counts as missing.
    /// </summary>
    public void UpdateCredits()
    {
        UIController.instance.titleDisplay.text = poem.title;
        string author_string;
        if(poem.author != String.Empty && poem.year > 0)
        {
            author_string = poem.author + ", " + poem.year;
        }
        else if(poem.author != String.Empty && poem.year <= 0)
        {
            author_string = poem.author;
        }
        else if(poem.year > 0 && poem.author == String.Empty)
        {
            author_string = poem.year.ToString();
        }
        else
        {
            author_string = String.Empty;
        }
        UIController.instance.authorDisplay.text = author_string;
    }

    public Poem GetCurrentPoem()
    {
        return poem;
    }

    /// <summary>
    /// Marks n selected and turns on its selection animation; NavigateTo calls ClearSelection
    /// before this.
    /// </summary>
    public void SelectNode(Node n)
    {
        isSelected = true;
        selected = n;
        selectedNode = n.GetGameObject();
        NodeBehaviour nodeComponent = selectedNode.GetComponent<NodeBehaviour>();
        nodeComponent.selectedAnimation.SetActive(true);
    }

    public void SelectConnection(Connection c)
    {
        selectedConnection = c;
        ConnectionBehaviour connectionComponent = c.gameObject.GetComponent<ConnectionBehaviour>();
        connectionComponent.setSelected(true);
    }

    /// <summary>
    /// Turns off whatever highlights are set and resets all four selection fields; with nothing
    /// selected it only resets the fields.
    /// </summary>
    public void ClearSelection()
    {
        if (selected != null && selectedNode != null)
        {
            NodeBehaviour nodeComponent = selectedNode.GetComponent<NodeBehaviour>();
            nodeComponent.selectedAnimation.SetActive(false);
        }
        if (selectedConnection != null)
        {
            ConnectionBehaviour connectionComponent = selectedConnection.gameObject.GetComponent<ConnectionBehaviour>();
            connectionComponent.setSelected(false);
        }
        selected = null;
        selectedNode = null;
        isSelected = false;
        selectedConnection = null;
    }

    /// <summary>
    /// Linear search returning the first node whose UID equals id, or null.
    /// </summary>
    public Node GetNodeWithID(string id)
    {
        foreach(Node n in poem.nodes)
        {
            if (n.getUID().Equals(id))
            {
                return n;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the poem connection behind a connection object by its two end node ids. The match is
    /// directional, origin against origin, and null is returned when nothing matches.
    /// </summary>
    public Connection getConnectionWithGameObject(GameObject go)
    {
        ConnectionBehaviour cb = go.GetComponent<ConnectionBehaviour>();

        string origin_id = cb.origin.gameObject.GetComponent<NodeBehaviour>().nodeId;
        string destination_id = cb.destination.gameObject.GetComponent<NodeBehaviour>().nodeId;

        foreach (Connection c in GetCurrentPoem().connections)
        {
            if (c.origin.getUID() == origin_id && c.destination.getUID() == destination_id)
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// Callback from the colour pickers that ConfigController registers; stores the colour in the
    /// settings and applies it, ignoring ids other than background and text.
    /// </summary>
    public void OnColorUpdate(string id, Color col)
    {
        switch (id)
        {
            case "background":
                config.backgroundColor = col;
                SetBackgroundColor();
                break;
            case "text":
                config.textColor = col;
                SetTextColor();
                break;
        }
    } // OnColorUpdate
}
