/*
 * Checks single rules that the jobs depend on, through the public methods directly or through
 * short command runs. They cover how a title becomes a file name, the fallbacks when config.json
 * is missing or broken, and the fallback for a zero playlist time. They also cover how the credits
 * line is built, navigation with no connections, what a background click ends, right-drag turning,
 * and loading a poem's own settings.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests : Session
{
    [Fact]
    public void TitleBecomesALowerCaseFileNameWithoutInvalidCharacters()
    {
        Assert.Equal("my_poem.3dpff", DataAccessLayer.PoemTitleToFilename(new Poem { title = "My Poem" }));
        // "My Poem" is lower-cased and its space becomes "_"; the "/" in "a/b" is dropped.
        Assert.Equal("ab.3dpff", DataAccessLayer.PoemTitleToFilename(new Poem { title = "a/b" }));
    }

    [Fact]
    public void MissingOrBrokenConfigGivesTheDefaults()
    {
        // null deletes config.json and writes nothing; "{ broken" is not valid JSON. Both cases
        // must give the defaults: spin 4 and camera (19.6, 0, -43.25).
        foreach (string content in new[] { null, "{ broken" })
        {
            File.Delete("config.json");
            if (content != null)
                File.WriteAllText("config.json", content);
            Restart();
            Assert.Equal((4f, new Vector3(19.6f, 0, -43.25f)), (Brains.brain.config.spinSpeed, Brains.brain.config.cameraPosition));
        }
    }

    [Fact]
    public void SecondsPerPoemIsNeverZero()
    {
        ConfigLoader config = new ConfigLoader { secondsPerPoem = 0 };
        Configuration none = config.getConfigurationObject();
        Assert.Equal(60, none.secondsPerPoem);
        none.secondsPerPoem = 0;
        // A 0 here gives 60 while the loader itself holds 0. Once the loader holds 30, the same 0
        // leaves it at 30.
        config.setConfigurationObject(none);
        Assert.Equal(60, config.secondsPerPoem);
        config.secondsPerPoem = 30;
        config.setConfigurationObject(none);
        Assert.Equal(30, config.secondsPerPoem);
    }

    [Fact]
    public void CreditsShowTheAuthorAndYearThatAreKnown()
    {
        Run("press New");
        // An empty author or a year of 0 counts as unknown. The comma appears only when both parts
        // are known.
        foreach (var (author, year, line) in new[] { ("Ann", 2020, "Ann, 2020"), ("Ann", 0, "Ann"), ("", 2020, "2020"), ("", 0, "") })
        {
            Poem.author = author;
            Poem.year = year;
            Brains.brain.UpdateCredits();
            Assert.Equal(line, UIController.instance.authorDisplay.text);
        }
    }

    [Fact]
    public void NavigationWithoutConnectionsSelectsNothing()
    {
        MakePoem(1);
        Save("Alone");
        ToMenu();
        Open("View", "Alone");
        // With no connections, right leaves navigatorIndex at 0. Left then makes it -1, and up
        // leaves the root as the target.
        Run("key n", "key right");
        Assert.Equal(0, Brains.brain.navigatorIndex);
        Run("key left", "key up");
        Assert.Equal((-1, Poem.nodes[0]), (Brains.brain.navigatorIndex, Brains.brain.target));
    }

    [Fact]
    public void BackgroundClickCommitsAnEditCancelsAConnectionAndBringsTheCameraBack()
    {
        MakePoem(2);
        Click(0);
        Run("key return", "type !");
        ClickBackground();
        // "type !" appends to "New node.". The background click commits the text to both the Poem
        // and the node's TextMeshPro.
        Assert.Equal(("New node.!", "New node.!"), (Poem.nodes[0].getText(), Node(0).GetComponentInChildren<TextMeshPro>().text));
        Assert.Equal((PoemEditor.EditorModes.Sleep, null), (PoemEditor.instance.mode, Brains.brain.selected));
        Assert.False(UIController.instance.edittingHints.activeSelf);

        Click(0);
        // A pending connection from C is dropped by a background click, and no line is made.
        Run("key c");
        ClickBackground();
        Assert.Equal(PoemEditor.EditorModes.Sleep, PoemEditor.instance.mode);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Connection"));

        // After the scroll moves the camera, a node click and a background click bring it back to
        // (0, 0, -30) within a second.
        Run("scroll 1", "wait 1");
        Click(0);
        ClickBackground();
        Run("wait 1");
        Assert.Equal(new Vector3(0, 0, -30), Camera.main.transform.position);
    }

    [Fact]
    public void RightDragTurnsThePoemThenRestoresForces()
    {
        MakePoem(2);
        Vector3 Between() => Node(1).transform.position - Node(0).transform.position;
        Vector3 before = Between();
        Run("mouse 400 300", "down 1");
        // Ten 10-pixel steps with the right button held; forces are expected to stay off
        // throughout the drag.
        for (int x = 410; x <= 500; x += 10)
            Run($"mouse {x} 300");
        Assert.False(Brains.brain.forcesActive);
        Run("up 1", "wait 0.1");
        Assert.True(Brains.brain.forcesActive);
        Vector3 after = Between();
        // Atan2(z, x) is the pair's angle about the y axis. A change above 0.05 radians shows that
        // the drag turned the poem.
        float turned = System.MathF.Atan2(after.z, after.x) - System.MathF.Atan2(before.z, before.x);
        Assert.True(System.MathF.Abs(turned) > 0.05f);
    }

    [Fact]
    public void OpeningAPoemAppliesItsSettingsToTheSlidersAndBackground()
    {
        MakePoem(1);
        Run("key tab", "set CameraDistance 50", "mouse 228 432", "press background", "press Save with poem");
        ToMenu();
        // A poem saved without a title is listed as "untitled". Opening it must put its camera
        // distance of 50 back on the slider and restore its background.
        Open("Edit", "untitled");
        Run("key tab");
        Assert.Equal(50, Find<Slider>("CameraDistance").value);
        Assert.Equal(new Color(0.5f, 0.25f, 0.25f), Camera.main.backgroundColor);
    }
}
