// The host: stands in for the Unity player. It builds the scenes and prefabs in code (Unity's
// scene files are not written), plays them on the stand-in engine in stubs/, reads one command a
// line from stdin and prints the screen as text on `show`. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Starts the scenes, then runs one command for each stdin line until input ends or Player.quit
    /// is set, writing whatever each command answers.
    /// </summary>
    public static void Main()
    {
        Host.Start();
        string line;
        // The quit flag is checked before the next read, so a command whose action calls
        // Application.Quit, such as the menu's Quit button, ends the loop without waiting for
        // another line.
        while (!Player.quit && (line = Console.ReadLine()) != null)
            Console.Write(Host.Run(line));
    }
}

public static class Host
{
    /// <summary>
    /// Templates made once in Start and handed to the scenes that spawn copies: Brains gets node
    /// and connection, the Load panel's list gets the list item.
    /// </summary>
    static GameObject nodePrefab, connectionPrefab, listItemPrefab;

    public static void Start()
    {
        // Invariant culture makes Number parse "0.5" and makes the F2 and F0 formats in Show print
        // a dot, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Player.Reset();
        // Each prefab is built by the builder method of the same name below.
        nodePrefab = Player.Prefab(Node);
        connectionPrefab = Player.Prefab(Connection);
        listItemPrefab = Player.Prefab(ListItem);
        // Scenes are registered by name with the method that creates their objects; the menu loads
        // them by these names.
        Player.RegisterScene("Opening screen", OpeningScreen);
        Player.RegisterScene("PoemView", PoemView);
        Player.RegisterScene("Blur", Blur);
        SceneManager.LoadScene("Opening screen");
        // Two frames, as Run gives after any scene load: the frame of the load plus the scene's
        // first frame.
        Player.Frame();
        Player.Frame();
    }

    // Runs one command; each runs at least one frame, and one more after a scene load, as the
    // player draws a scene's first frame before anyone can act on it. Answers what to print.
    public static string Run(string line)
    {
        // Comparing the load counter before and after the command catches any load it caused,
        // including one started by a pressed button.
        int loads = Player.scenesLoaded;
        string output = Command(line);
        if (Player.scenesLoaded != loads)
            Player.Frame();
        return output;
    }

    static string Command(string line)
    {
        // Blank lines and lines starting with # are ignored, so command scripts can carry notes.
        line = line.Trim();
        if (line == "" || line.StartsWith("#"))
            return "";
        // Splits at the first space only, so the argument keeps its own spaces: "type hello world"
        // gives the argument "hello world".
        string[] parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "key": Key(arg); break;
            case "hold":
                // The key name may contain spaces, so the duration is read after the last space:
                // "hold left shift 0.5" holds "left shift" for 0.5 seconds.
                string key = arg.Substring(0, arg.LastIndexOf(' '));
                Player.SetKey(key, true);
                Wait(Number(arg.Substring(key.Length + 1)));
                Player.SetKey(key, false);
                // The release gets a frame of its own, so scripts see the key-up edge.
                Player.Frame();
                break;
            case "type": Player.Type(arg); Player.Frame(); break;
            case "clip": GUIUtility.systemCopyBuffer = arg; Player.Frame(); break;
            case "mouse":
                string[] xy = arg.Split(' ');
                Player.SetMousePosition(Number(xy[0]), Number(xy[1]));
                Player.Frame();
                break;
            case "down":
            // "down" and "up" share this case; the button index is parsed as an integer, and only
            // the command word decides pressed or released.
            case "up": Player.SetMouseButton(int.Parse(arg), parts[0] == "down"); Player.Frame(); break;
            case "scroll": Player.Scroll(Number(arg)); Player.Frame(); break;
            case "press": return Press(arg);
            case "set": return Set(arg);
            case "wait": Wait(Number(arg)); break;
            // A frame runs first, and the listing then reads the state that frame left, including
            // the GUI text areas collected in Player.guiTexts.
            case "show": Player.Frame(); return Show();
            default: return "unknown command: " + parts[0] + "\n";
        }
        return "";
    }

    /// <summary>
    /// Invariant parsing; text that is not a number throws FormatException.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Wait(float seconds)
    {
        // Rounds to the nearest whole frame count, at least one: at 0.25 seconds a frame, 0.625
        // gives Round(2.5), which is 2 because Math.Round rounds halves to even, and 0 still gives
        // 1 frame.
        for (int i = Math.Max(1, (int)Math.Round(seconds / Player.frameTime)); i > 0; i--)
            Player.Frame();
    }

    // Down a frame, up the next, then the modifiers up; Return and Backspace also type.
    static void Key(string arg)
    {
        // "ctrl+shift+s" gives the key "s" and the modifiers "left ctrl" and "left shift"; a
        // modifier is always sent as the left-hand key.
        string[] parts = arg.Split('+');
        string key = parts[^1];
        string[] modifiers = parts[..^1].Select(m => "left " + m).ToArray();
        // Modifiers go down in the same frame as the key, so they are already held when its down
        // edge is read.
        foreach (string m in modifiers)
            Player.SetKey(m, true);
        Player.SetKey(key, true);
        // Only return and backspace put characters into inputString, as '\n' and '\b', which
        // PoemEditor's text editing reads; other text is sent with "type".
        Player.Type(key == "return" ? "\n" : key == "backspace" ? "\b" : "");
        Player.Frame();
        Player.SetKey(key, false);
        Player.Frame();
        // With no modifiers the key takes two frames: down, then up.
        if (modifiers.Length == 0)
            return;
        // Modifiers are let go a frame after the key, so a check such as GetKeyUp("n") with shift
        // held still sees shift.
        foreach (string m in modifiers)
            Player.SetKey(m, false);
        Player.Frame();
    }

    /// <summary>
    /// ToList takes a snapshot of the active objects at the time of reading.
    /// </summary>
    static IEnumerable<GameObject> Active => Player.Objects.Where(g => g.activeInHierarchy).ToList();

    /// <summary>
    /// GetComponentInChildren also looks at the object itself; buttons made by Button have no Text
    /// and so are known by name, while list items are known by their Text child's label.
    /// </summary>
    static string Label(GameObject g) => g.GetComponentInChildren<Text>()?.text ?? g.name;

    // A button's onClick, or a pointer-down at the mouse position on a picker.
    static string Press(string name)
    {
        // Buttons, plus objects with a pointer-down handler, such as the colour pickers.
        var usable = Active.Where(g => g.GetComponent<Button>() != null || g.GetComponent<IPointerDownHandler>() != null).ToList();
        // A name match anywhere wins over a label match, and the first match in Player.Objects
        // order is taken: with the Save panel open, "press Save" finds its Save button, as the one
        // in the hidden SaveConfirm panel is not active.
        GameObject target = usable.FirstOrDefault(g => g.name == name) ?? usable.FirstOrDefault(g => Label(g) == name);
        if (target == null)
            return "nothing to press: " + name + "\n";
        // An exception thrown by the handler is reported rather than thrown, so the command loop
        // keeps running.
        try
        {
            if (target.GetComponent<Button>() is Button button)
                button.onClick.Invoke();
            else
                target.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData { position = Input.mousePosition, pressPosition = Input.mousePosition });
        }
        catch (Exception e)
        {
            Player.Report(e, "press " + name);
        }
        Player.Frame();
        return "";
    }

    static string Set(string arg)
    {
        // The object name can't contain spaces; the value keeps them: "set Title A Long Poem" puts
        // "A Long Poem" into the Title field.
        string[] parts = arg.Split(' ', 2);
        string value = parts.Length > 1 ? parts[1] : "";
        // Matched by name only, and only among active input fields and sliders, so the Credits
        // panel's Title label, which is a plain Text, is never a target.
        GameObject target = Active.FirstOrDefault(g => g.name == parts[0] && (g.GetComponent<InputField>() != null || g.GetComponent<Slider>() != null));
        if (target == null)
            return "nothing to set: " + parts[0] + "\n";
        try
        {
            // An object holding both components gets its text set rather than its slider.
            if (target.GetComponent<InputField>() is InputField field)
                field.text = value;
            else
                target.GetComponent<Slider>().value = Number(value);
        }
        catch (Exception e)
        {
            Player.Report(e, "set " + parts[0]);
        }
        Player.Frame();
        return "";
    }

    static string Show()
    {
        StringBuilder s = new StringBuilder();
        // Every scene builder here makes a camera tagged MainCamera, which Camera.main finds.
        Camera camera = Camera.main;
        s.AppendLine($"scene {Player.scene.name}, camera at {camera.transform.position}, background {camera.backgroundColor}");
        foreach (GameObject g in Active)
        {
            // Texts on a button or on a button's direct child are skipped, as they appear in the
            // button's own line.
            if (g.GetComponent<Text>() is Text text && g.GetComponent<Button>() == null && g.transform.parent?.GetComponent<Button>() == null)
                s.AppendLine($"text {g.name}: {text.text}");
            if (g.GetComponent<InputField>() is InputField field)
                s.AppendLine($"field {g.name}: {field.text} ({field.colors.normalColor})");
            if (g.GetComponent<Slider>() is Slider slider)
                s.AppendLine($"slider {g.name}: {slider.value}");
            if (g.GetComponent<Button>() != null)
                s.AppendLine($"button {Label(g)}");
        }
        // Line breaks become " / ", so each text area stays on one output line.
        foreach (string area in Player.guiTexts)
            s.AppendLine("gui " + area.Replace("\n", " / "));
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Node"))
        {
            NodeBehaviour node = g.GetComponent<NodeBehaviour>();
            // The screen coordinates are in the form "mouse x y" takes, so a listed node can be
            // clicked with them.
            Vector3 p = g.transform.position, screen = camera.WorldToScreenPoint(p);
            s.AppendLine($"node \"{g.GetComponentInChildren<TextMeshPro>().text}\" at {p}, screen {screen.x:F0} {screen.y:F0}"
                + (node.rootNodeAnimation.activeSelf ? ", root" : "") + (node.selectedAnimation.activeSelf ? ", selected" : ""));
        }
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Connection"))
        {
            ConnectionBehaviour c = g.GetComponent<ConnectionBehaviour>();
            // A connection without both ends, such as one started with C and not yet finished, is
            // not listed.
            if (c.origin != null && c.destination != null)
                s.AppendLine($"connection \"{c.origin.GetComponentInChildren<TextMeshPro>().text}\" -> \"{c.destination.GetComponentInChildren<TextMeshPro>().text}\""
                    + (g.GetComponent<LineRenderer>().material.mainTexture == c.selectedTexture ? ", selected" : ""));
        }
        return s.ToString();
    }

    // Scenes and prefabs, wired as Unity's inspector would wire them

    static GameObject UI(string name, Transform parent, float x = 0, float y = 0)
    {
        // The position is set after parenting, so it is a world position and not one relative to
        // the parent; Picker passes screen coordinates through it.
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent);
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    static GameObject Panel(string name, Transform parent)
    {
        // Panels start hidden; UIController shows them through its panels array.
        GameObject panel = UI(name, parent);
        panel.SetActive(false);
        return panel;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The button has no Text of its own, so Press and Show know it by its name.
    /// </summary>
    static void Button(string name, Transform parent, UnityAction click) =>
        UI(name, parent).AddComponent<Button>().onClick.AddListener(click);

    static GameObject MainCamera(Color background)
    {
        // Tagged so Camera.main finds it; z -10 puts it in front of the objects on the z = 0
        // plane.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().backgroundColor = background;
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    static GameObject Child(string name, GameObject parent, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        // Inactive children serve as the node's selected and root markers.
        child.SetActive(active);
        return child;
    }

    /// <summary>
    /// The names of the menu buttons are what "press" looks up, as in "press New".
    /// </summary>
    static void OpeningScreen()
    {
        MainCamera(new Color(0, 0, 0));
        // Brains is built only in this scene; the scripts of the other scenes reach it through
        // Brains.brain.
        Brains brains = new GameObject("Brains").AddComponent<Brains>();
        brains.nodePrefab = nodePrefab;
        brains.connectionPrefab = connectionPrefab;
        MainMenuItem menu = UI("Menu", null).AddComponent<MainMenuItem>();
        Button("New", menu.transform, menu.NewPoem);
        Button("Edit", menu.transform, menu.EditPoem);
        Button("View", menu.transform, menu.ViewPoem);
        // Blur is loaded by the scene name registered in Start.
        Button("Blur", menu.transform, () => menu.LoadLevel("Blur"));
        Button("Quit", menu.transform, menu.Quit);
    }

    static void Blur()
    {
        MainCamera(new Color(0, 0, 0));
        GameObject plane = new GameObject("Plane");
        plane.AddComponent<Renderer>();
        plane.AddComponent<BlurControl>();
    }

    static void PoemView()
    {
        GameObject camera = MainCamera(new Color(0, 0, 0));
        // The Rigidbody is the one whose velocity CameraNavigation.bounceBack zeroes; drag 1 damps
        // the camera's motion.
        camera.AddComponent<Rigidbody>().drag = 1;
        camera.AddComponent<CameraNavigation>();
        MouseHandler mouse = new GameObject("MouseHandler").AddComponent<MouseHandler>();
        mouse.cameraObject = camera;
        mouse.dragDetectionDelay = 0.2f;
        mouse.cameraSpeed = 1;
        new GameObject("PoemEditor").AddComponent<PoemEditor>();

        // The Canvas carries UIController; its panel array is filled at the end of this method.
        UIController ui = UI("Canvas", null).AddComponent<UIController>();
        Transform canvas = ui.transform;

        GameObject saveConfirm = Panel("SaveConfirm", canvas);
        Label("Question", saveConfirm.transform, "Save the poem before leaving?");
        ConfirmButtonBehaviour confirm = saveConfirm.AddComponent<ConfirmButtonBehaviour>();
        Button("Save", saveConfirm.transform, confirm.Save);
        Button("Cancel", saveConfirm.transform, confirm.Cancel);

        GameObject config = Panel("Config", canvas);
        ConfigController settings = config.AddComponent<ConfigController>();
        // One pair for each SliderInit.Settings value; SecondsPerPoem takes an int, so the
        // slider's float is truncated: 2.9 gives 2.
        var setters = new (SliderInit.Settings, UnityAction<float>)[]
        {
            (SliderInit.Settings.Spin, settings.SetSpin), (SliderInit.Settings.ConnectionStrength, settings.SetConnectionStrength),
            (SliderInit.Settings.CentriptalForce, settings.SetCentriptalForce), (SliderInit.Settings.RepellingForce, settings.SetRepellingForce),
            (SliderInit.Settings.CameraSpeed, settings.SetCameraSpeed), (SliderInit.Settings.ZoomSpeed, settings.SetZoomSpeed),
            (SliderInit.Settings.Drag, settings.SetDrag), (SliderInit.Settings.MouseSpin, settings.SetMouseSpin),
            (SliderInit.Settings.CameraDistance, settings.SetCameraDistance), (SliderInit.Settings.CameraPosition, settings.SetCameraPosition),
            (SliderInit.Settings.SecondsPerPoem, value => settings.SetSecondsPerPoem((int)value)),
        };
        foreach (var (setting, setter) in setters)
        {
            // Each slider is named after its setting, for instance "CameraSpeed", so "set
            // CameraSpeed 3" reaches it once the Config panel is shown.
            GameObject slider = UI(setting.ToString(), config.transform);
            // Tagged Slider, the tag the SliderInit comment says is searched when the values are
            // refreshed.
            slider.tag = "Slider";
            slider.AddComponent<Slider>().onValueChanged.AddListener(setter);
            slider.AddComponent<SliderInit>().setting = setting;
        }
        // Background square at x 100 with its hue strip at 366; the text square at 440, clear of
        // that strip.
        settings.BackgroundColorPicker = Picker("background", "Background colour", config.transform, 100, 560);
        settings.TextColorPicker = Picker("text", "Text colour", config.transform, 440, 560);
        Button("Save as default", config.transform, settings.saveAsDefault);
        Button("Save with poem", config.transform, settings.saveAsPoemConfig);

        GameObject save = Panel("Save", canvas);
        GameObject title = UI("Title", save.transform);
        // The title field and its InputFieldBehaviours share one object; author and year are
        // separate fields on the same panel.
        title.AddComponent<InputField>();
        InputFieldBehaviours saving = title.AddComponent<InputFieldBehaviours>();
        saving.AuthorInput = UI("Author", save.transform).AddComponent<InputField>();
        saving.YearInput = UI("Year", save.transform).AddComponent<InputField>();
        Button("Save", save.transform, saving.Save);

        GameObject load = Panel("Load", canvas);
        UI("List", load.transform).AddComponent<ListPopulation>().listItemPrefab = listItemPrefab;

        GameObject credits = Panel("Credits", canvas);
        // The CanvasGroup's alpha is what UIController's credit fades step up and down.
        ui.creditsFader = credits.AddComponent<CanvasGroup>();
        ui.titleDisplay = Label("Title", credits.transform, "");
        ui.authorDisplay = Label("Author", credits.transform, "");

        GameObject info = Panel("Info", canvas);
        ui.infoText = Label("Message", info.transform, "");
        // OK hides every panel and gives Brains back the mode it had before, as
        // UIController.HideAllPanels does.
        Button("OK", info.transform, ui.HideAllPanels);

        ui.edittingHints = Label("Hints", canvas, "Shift+N new node, Return edit text, C connect, Delete delete node, "
            + "Backspace delete connection, R make root, Tab settings, Ctrl+S save, Ctrl+O open").gameObject;
        // Hints start hidden; ShowEdittingHints turns them on.
        ui.edittingHints.SetActive(false);
        // The order must match UIController.Panels, as ShowPanel indexes this array with the enum
        // value.
        ui.panels = new[] { saveConfirm, config, save, load, credits, info };
    }

    // A colour square whose top left corner is at (x, y) on the screen, with its hue strip 10 to
    // its right; both are 256 high.
    static ColorPickerGenerator Picker(string id, string labelText, Transform parent, float x, float y)
    {
        GameObject square = UI(id, parent, x, y);
        square.AddComponent<Image>();
        ColorPickerGenerator picker = square.AddComponent<ColorPickerGenerator>();
        picker.id = id;
        picker.labelText = labelText;
        picker.targets = new List<GameObject>();
        // The marker starts on the square's top left corner.
        picker.control = UI(id + " marker", square.transform, x, y).transform;
        picker.label = Label(id + " label", square.transform, "");
        // Parented to the panel rather than the square; 266 is the 256-wide square plus the 10
        // gap, so a square at x 100 has its strip at 366.
        GameObject strip = UI(id + " hue", parent, x + 266, y);
        strip.AddComponent<Image>();
        HuePickerController hue = strip.AddComponent<HuePickerController>();
        hue.picker = picker;
        hue.control = UI(id + " hue marker", strip.transform, x + 266, y).transform;
        return picker;
    }

    static GameObject Node()
    {
        // The Node tag is what Show searches for.
        GameObject node = new GameObject("Node") { tag = "Node" };
        NodeBehaviour behaviour = node.AddComponent<NodeBehaviour>();
        node.AddComponent<Rigidbody>().drag = 2;
        // Pushes overlapping nodes apart; deep enough that a click on a node meets it before the
        // box of one of its connections.
        BoxCollider push = node.AddComponent<BoxCollider>();
        push.isTrigger = true;
        // Six deep against the connection box's depth of 1.
        push.size = new Vector3(2, 1, 6);
        // The text's own collider is kept to the text's size by TextBehaviour; a ray that hits it
        // resolves to the node because PoemEditor looks at the collider's parent.
        GameObject text = Child("Text", node);
        text.AddComponent<TextMeshPro>();
        text.AddComponent<TextBehaviour>();
        text.AddComponent<BoxCollider>();
        behaviour.selectedAnimation = Child("Selected", node, false);
        behaviour.rootNodeAnimation = Child("Root", node, false);
        return node;
    }

    static GameObject Connection()
    {
        // The Connection tag is what Show searches for.
        GameObject connection = new GameObject("Connection") { tag = "Connection" };
        connection.AddComponent<BoxCollider>().size = new Vector3(2.5f, 1, 1);
        connection.AddComponent<LineRenderer>();
        ConnectionBehaviour behaviour = connection.AddComponent<ConnectionBehaviour>();
        // Blank placeholders for the line's art
        behaviour.normalTexture = new Texture2D(1, 1);
        behaviour.selectedTexture = new Texture2D(1, 1);
        return connection;
    }

    static GameObject ListItem()
    {
        // A RectTransform like the other UI objects; the Button calls LoadPoemButton.OnClicked,
        // and the Text child gives the label that "press" matches.
        GameObject item = new GameObject("Poem", typeof(RectTransform));
        LoadPoemButton loader = item.AddComponent<LoadPoemButton>();
        item.AddComponent<Button>().onClick.AddListener(loader.OnClicked);
        Label("Text", item.transform, "");
        return item;
    }
}
