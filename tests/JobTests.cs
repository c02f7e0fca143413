/*
 * Drives the whole program through the host's text commands, one job per test, and checks the
 * program's static state and the files written to disk. Each test inherits Session, which gives it
 * a fresh working folder with a copy of config.json and a restarted program. Session's helpers
 * (MakePoem, Save, ToMenu, Open, Click) chain commands such as press, key, type, set, mouse, down,
 * up, wait and hold. Asserts read Player, Brains.brain, UIController.instance, the current Poem
 * and the saved .3dpff files. Several tests save poems first and reopen them from the menu in the
 * same folder, so the order of steps inside a test matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Panels = UIController.Panels;

/// <summary>
/// One test for each job of the program, from the Opening screen, by keys, mouse and UI.
/// </summary>
public class JobTests : Session
{
    [Fact]
    public void MenuOpensEachSceneAndQuits()
    {
        Assert.Equal("Opening screen", Player.scene.name);
        Run("press New");
        Assert.Equal(("PoemView", Brains.Mode.New), (Player.scene.name, Brains.brain.getMode()));
        Assert.Equal(new Vector3(0, 0, -30), Camera.main.transform.position);
        ToMenu();
        Run("press Edit");
        // While the Load panel is open the brain reports UI mode, and lastMode keeps the mode that
        // was picked from the menu.
        Assert.Equal((Brains.Mode.UI, Brains.Mode.Edit), (Brains.brain.getMode(), UIController.instance.lastMode));
        Assert.True(Panel(Panels.Load).activeSelf);
        Run("key escape", "press View");
        Assert.Equal(Brains.Mode.Show, UIController.instance.lastMode);
        Run("key escape", "press Blur");
        Assert.Equal("Blur", Player.scene.name);
        Run("key escape", "press Quit");
        Assert.True(Player.quit);
    }

    [Fact]
    public void NodesAreAddedEditedConnectedAndDeleted()
    {
        MakePoem(3);
        Assert.Equal(Poem.nodes[0].getUID(), Poem.rootNodeId);
        Assert.True(Node(0).GetComponent<NodeBehaviour>().rootNodeAnimation.activeSelf);
        Click(0);
        Assert.Same(Poem.nodes[0], Brains.brain.selected);
        Assert.True(UIController.instance.edittingHints.activeSelf);

        // Traced from the starting text "New node.": backspace gives "New node", typing gives "New
        // nodeHi", left puts the cursor before "i", X gives "New nodeHXi", and pasting the
        // clipboard "!" gives "New nodeHX!i". The last return commits the text and puts the editor
        // back to Sleep.
        Run("key return", "key backspace", "type Hi", "key left", "type X", "clip !", "key ctrl+v", "key return");
        Assert.Equal(("New nodeHX!i", PoemEditor.EditorModes.Sleep), (Poem.nodes[0].getText(), PoemEditor.instance.mode));

        Run("key c");
        Click(1);
        Run("key c");
        Click(2);
        Assert.Equal(new[] { (0, 1), (1, 2) }, Poem.connections.Select(c => (Poem.nodes.IndexOf(c.origin), Poem.nodes.IndexOf(c.destination))));

        // The midpoint of nodes 0 and 1 lies on their connection line, so this click selects that
        // connection. Backspace then deletes it and leaves only 1→2.
        Click((Node(0).transform.position + Node(1).transform.position) / 2);
        Run("key backspace");
        Assert.Equal(Poem.nodes[1], Poem.connections.Single().origin);
        GameObject line = Poem.connections[0].gameObject;
        line.GetComponent<ConnectionBehaviour>().ConnectionToNodeAdjustment = new Vector3(0, 1, 0);
        Node(1).transform.position = Vector3.zero;
        Node(2).transform.position = new Vector3(3, 4, 0);
        // The nodes are put 5 apart (a 3-4-5 triangle). After a frame the line's z scale is
        // expected to match that distance to one decimal place, with the adjustment set.
        Run("show");
        Assert.Equal(5, line.transform.localScale.z, 1);

        Click(1);
        // Deleting node 1 also removes its last connection, both from Poem and from the scene's
        // tagged objects.
        Run("key delete");
        Assert.Equal((2, 0), (Poem.nodes.Count, Poem.connections.Count));
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Node").Length);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Connection"));
    }

    [Fact]
    public void SaveWritesTheTitledFileAndRefusesAYearThatIsNotANumber()
    {
        MakePoem(2, (0, 1));
        // The file name comes from the title, so "My Poem" is read back from my_poem.3dpff with
        // the year as the number 2020.
        Save("My Poem", "Ann", "2020");
        Poem saved = DataAccessLayer.LoadPoem("my_poem.3dpff");
        Assert.Equal(("My Poem", "Ann", 2020, 2, 1), (saved.title, saved.author, saved.year, saved.nodes.Count, saved.connections.Count));
        Assert.Equal(30, saved.conf.cameraDistance);
        Assert.False(Panel(Panels.Save).activeSelf);

        // A year that does not parse as a number writes no file, keeps the Save panel open and
        // tints the Year field red.
        Save("Other", "Ann", "soon");
        Assert.False(File.Exists("other.3dpff"));
        Assert.True(Panel(Panels.Save).activeSelf);
        Assert.Equal(new Color32(200, 80, 80, 255), (Color)Find<InputField>("Year").colors.normalColor);
    }

    [Fact]
    public void OpenListsPoemsShowsCreditsAndRebuildsThePoem()
    {
        MakePoem(3, (0, 1), (1, 2));
        Save("First", "Ann", "2020");
        ToMenu();
        // Written straight to disk without the UI. A locked poem is expected to be left out of the
        // Load list.
        DataAccessLayer.SavePoem(new Poem { title = "Locked", locked = true });
        Run("press Edit");
        Assert.Equal(new[] { "First" }, Listed());

        Run("press First");
        Assert.True(Panel(Panels.Credits).activeSelf);
        Assert.Equal(("First", "Ann, 2020"), (UIController.instance.titleDisplay.text, UIController.instance.authorDisplay.text));
        // The credits stay up until the 9-second wait ends, and only then is the poem rebuilt in
        // Edit mode.
        Run("wait 9");
        Assert.False(Panel(Panels.Credits).activeSelf);
        Assert.Equal((Brains.Mode.Edit, 3, 2), (Brains.brain.getMode(), GameObject.FindGameObjectsWithTag("Node").Length, GameObject.FindGameObjectsWithTag("Connection").Length));
        Assert.Same(Node(1).transform, Poem.connections[0].gameObject.GetComponent<ConnectionBehaviour>().destination);
        Assert.True(Node(0).GetComponent<NodeBehaviour>().rootNodeAnimation.activeSelf);

        Click(2);
        Run("key r");
        Assert.Equal(Poem.nodes[2].getUID(), Poem.rootNodeId);
        Assert.Equal((true, false), (Node(2).GetComponent<NodeBehaviour>().rootNodeAnimation.activeSelf, Node(0).GetComponent<NodeBehaviour>().rootNodeAnimation.activeSelf));
        Run("key ctrl+o");
        Assert.True(Panel(Panels.Load).activeSelf);

        // A second opening of the same poem, started while the first credits are still up, still
        // leaves 3 node objects and not 6.
        Run("press First", "wait 1", "key ctrl+o", "press First", "wait 9");
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Node").Length);
        // The View opening is cut short by escape one second after "First" is pressed. The
        // 8-second wait then passes the 9-second credits time, and the Load panel is still
        // expected to be open, so the abandoned opening does not take over.
        Run("key escape", "press Cancel", "press View", "press First", "wait 1", "key escape", "press View", "wait 8");
        Assert.True(Panel(Panels.Load).activeSelf);
    }

    [Fact]
    public void ArrowsWalkTheConnectionsFromTheRoot()
    {
        MakePoem(3, (0, 1), (0, 2));
        Save("Walk");
        ToMenu();
        Open("View", "Walk");
        // Index of the one connection drawn as selected, or -1 when there is none.
        int Highlighted() => Poem.connections.FindIndex(c => c.gameObject.GetComponent<ConnectionBehaviour>().selected);

        Run("key n");
        Assert.Equal((Poem.nodes[0], 0), (Brains.brain.target, Highlighted()));
        Run("key right");
        Assert.Equal(1, Highlighted());
        // With two connections from the root, right from index 1 wraps to 0, and left from 0 wraps
        // back to 1.
        Run("key right");
        Assert.Equal(0, Highlighted());
        Run("key left");
        Assert.Equal(1, Highlighted());
        // Up follows the highlighted connection (0→2) and makes its destination the target.
        Run("key up");
        Assert.Same(Poem.nodes[2], Brains.brain.target);
        ClickBackground();
        Assert.False(Brains.brain.navigation);
    }

    [Fact]
    public void PlaylistShowsEachSavedPoemInTurnUntilStopped()
    {
        // Sets 10 seconds per poem and adds one node. The same poem is then saved under two
        // titles, so the playlist has two files to turn between.
        Run("press New", "key tab", "set SecondsPerPoem 10", "key tab", "key shift+n");
        Save("One");
        Save("Two");
        ToMenu();
        Open("View", "One");
        Run("key p", "wait 1");
        string first = Poem.title;
        Run("wait 10");
        string second = Poem.title;
        // The order of the two poems is not fixed, so only the set of titles is checked.
        Assert.Equal(new[] { "One", "Two" }, new[] { first, second }.OrderBy(t => t));
        // After a stop and a restart, the first poem is expected to be showing 3 seconds later.
        Run("wait 7", "key p", "key p", "wait 3");
        Assert.Equal(first, Poem.title);
        // A stopped playlist does not change the poem, even across 25 seconds.
        Run("wait 5", "key p", "wait 25");
        Assert.Equal(first, Poem.title);
        // Escape during a running playlist leaves for the menu, and no poem is loaded afterwards.
        Run("key p", "wait 8", "key escape", "wait 25");
        Assert.Equal(("Opening screen", 0), (Player.scene.name, Poem.nodes.Count));
    }

    [Fact]
    public void ForcesPullPushSpinAndTurnOff()
    {
        MakePoem(2, (0, 1));
        // After the first F the distance holds steady within 0.01 over 2 seconds. The second F
        // must shrink it by more than 1, so connected nodes pull together.
        Run("key tab", "set CentriptalForce 0", "key tab", "key f", "wait 3");
        float Distance(int a, int b) => Vector3.Distance(Node(a).transform.position, Node(b).transform.position);
        float apart = Distance(0, 1);
        Run("wait 2");
        Assert.Equal(apart, Distance(0, 1), 0.01);
        Run("key f", "wait 2");
        Assert.True(Distance(0, 1) < apart - 1);

        Run("key shift+n", "key shift+n");
        // Two new unconnected nodes 0.3 apart must be pushed past 0.6 within a second while
        // staying at z = 0. Only after 11 more seconds is node 2 expected below z = -1.
        Node(2).transform.position = new Vector3(20, 0, 0);
        Node(3).transform.position = new Vector3(20.3f, 0, 0);
        Run("wait 1");
        Assert.True(Distance(2, 3) > 0.6f);
        Assert.Equal(0, Node(2).transform.position.z, 0.001);
        Run("wait 11");
        Assert.True(Node(2).transform.position.z < -1);
    }

    [Fact]
    public void DraggingPushesANodeOrTheCameraAndTheWheelMovesTheCamera()
    {
        MakePoem(1);
        Vector3 node = Node(0).transform.position, screen = Camera.main.WorldToScreenPoint(node);
        // FormattableString.Invariant writes the coordinates with a '.' decimal point whatever the
        // current culture. A 100-pixel left drag started on the node must push it more than a unit
        // along x.
        Run(FormattableString.Invariant($"mouse {screen.x} {screen.y}"), "down 0", FormattableString.Invariant($"mouse {screen.x + 100} {screen.y}"), "wait 0.3", "up 0");
        Assert.True(Node(0).transform.position.x > node.x + 1);

        // The same drag started on the background at (5, 5) moves the camera the other way, to x
        // below -1.
        Run("mouse 5 5", "down 0", "mouse 105 5", "wait 0.3", "up 0", "wait 2");
        Vector3 camera = Camera.main.transform.position;
        Assert.True(camera.x < -1);
        Run("scroll 1", "wait 2");
        Assert.True(Camera.main.transform.position.z > camera.z + 0.3f);
        // After a right press and release, moving the mouse leaves tempForceDisable off.
        Run("down 1", "up 1", "mouse 205 5");
        Assert.False(Brains.brain.tempForceDisable);
    }

    [Fact]
    public void SettingsChangeLiveAndAreSavedAsDefaultOrWithThePoem()
    {
        MakePoem(1);
        Run("key tab");
        Assert.True(Panel(Panels.Config).activeSelf);
        Assert.Equal(30, Find<Slider>("CameraDistance").value);
        // Each colour press picks at the pointer position set just before it. These two points are
        // expected to give the background (0.5, 0.25, 0.25) and the text pure red.
        Run("set Spin 7", "mouse 228 432", "press background", "mouse 696 560", "press text");
        Assert.Equal(7, Brains.brain.config.spinSpeed);
        Assert.Equal(new Color(0.5f, 0.25f, 0.25f), Camera.main.backgroundColor);
        Assert.Equal(new Color(1, 0, 0), Node(0).GetComponentInChildren<TextMeshPro>().color);

        // "Save with poem" on an untitled poem writes untitled.3dpff. "Save as default" is checked
        // after Restart, which reads config.json again.
        Run("press Save as default", "press Save with poem", "key tab");
        Assert.False(Panel(Panels.Config).activeSelf);
        Assert.Equal(7, DataAccessLayer.LoadPoem("untitled.3dpff").conf.spinSpeed);
        ToMenu();
        Restart();
        Assert.Equal((7f, new Color(0.5f, 0.25f, 0.25f), new Color(1, 0, 0)), (Brains.brain.config.spinSpeed, Brains.brain.config.backgroundColor, Brains.brain.config.textColor));
    }

    [Fact]
    public void EscapeAsksToSaveWhileEditingAndLeavesAtOnceElsewhere()
    {
        MakePoem(1);
        Run("key escape");
        Assert.True(Panel(Panels.SaveConfirm).activeSelf);
        // Save in the confirm panel writes the untitled poem and then leaves for the menu.
        Run("press Save");
        Assert.Equal("Opening screen", Player.scene.name);
        Assert.True(File.Exists("untitled.3dpff"));

        File.Delete("untitled.3dpff");
        Run("press New", "key escape", "press Cancel");
        Assert.Equal("Opening screen", Player.scene.name);
        Assert.False(File.Exists("untitled.3dpff"));
    }

    /// <summary>
    /// A serializable type the program does not expect in a poem file.
    /// </summary>
    [Serializable]
    public class Foreign { }

    [Fact]
    public void FailedSaveOrLoadShowsTheInfoPanel()
    {
        // A folder with the poem's file name makes writing that file fail.
        Directory.CreateDirectory("untitled.3dpff");
        MakePoem(1);
        Run("key tab", "press Save with poem");
        Assert.True(Panel(Panels.Info).activeSelf);
        Assert.NotEmpty(Find<Text>("Message").text);
        Run("press OK");
        // OK closes the Info panel and returns to New mode.
        Assert.Equal((false, Brains.Mode.New), (Panel(Panels.Info).activeSelf, Brains.brain.getMode()));

        using (FileStream file = File.Create("foreign.3dpff"))
            new BinaryFormatter().Serialize(file, new Foreign());
        ToMenu();
        Run("press Edit");
        Assert.True(Panel(Panels.Info).activeSelf);
        Assert.StartsWith("Unexpected type in poem file", Find<Text>("Message").text);
        Assert.Empty(Listed());
    }

    [Fact]
    public void HoldingUpOrDownSetsTheBlurWithinItsRange()
    {
        // Holding up for 1 second raises _blurSizeXY to 1. Holding down for 2 seconds stops at 0,
        // and holding up for 21 seconds stops at 20, so the value stays within 0 to 20.
        Run("press Blur", "hold up 1");
        Material material = Find<Renderer>("Plane").material;
        Assert.Equal(1, material.GetFloat("_blurSizeXY"), 3);
        Assert.EndsWith(": " + material.GetFloat("_blurSizeXY"), Player.guiTexts.Single());
        Run("hold down 2");
        Assert.Equal(0, material.GetFloat("_blurSizeXY"));
        Run("hold up 21");
        Assert.Equal(20, material.GetFloat("_blurSizeXY"));
    }
}
