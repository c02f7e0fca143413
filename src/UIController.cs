using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows and hides the PoemView panels. A blocking panel puts Brains in Mode.UI, so the world is
/// left alone while it is open, and gives the last mode back when the panels are hidden.
/// </summary>
public class UIController : MonoBehaviour
{
    public static UIController instance;

    public enum Panels { SaveConfirm, Config, Save, Load, Credits, Info };

    // One panel for each value of Panels, in the same order
    public GameObject[] panels;
    public GameObject edittingHints;
    public Text infoText;

    // Credits
    public Text titleDisplay;
    public Text authorDisplay;
    public CanvasGroup creditsFader;

    public Brains.Mode lastMode;

    void Awake()
    {
        instance = this;
    }

    // A new poem is ready at once; an existing one is picked from the Load panel first.
    void Start()
    {
        HideAllPanels();
        if (Brains.brain.getMode() == Brains.Mode.New)
        {
            Brains.brain.isPoemReady = true;
        }
        else
        {
            ShowPanel(Panels.Load, true);
        }
    }

    /// <summary>
    /// lastMode is taken before the panel is shown, so the panel's OnEnable already sees it.
    /// </summary>
    public void ShowPanel(Panels panel, bool block)
    {
        if (block && Brains.brain.getMode() != Brains.Mode.UI)
        {
            lastMode = Brains.brain.getMode();
            Brains.brain.setMode(Brains.Mode.UI);
        }
        panels[(int)panel].SetActive(true);
    }

    public void HideAllPanels()
    {
        foreach (GameObject panel in panels)
        {
            panel.SetActive(false);
        }
        Brains.brain.configMenu = false;
        if (Brains.brain.getMode() == Brains.Mode.UI)
        {
            Brains.brain.setMode(lastMode);
        }
    }

    public void SetInfoText(string text)
    {
        infoText.text = text;
    }

    public void ShowEdittingHints(bool show)
    {
        edittingHints.SetActive(show);
    }

    // Credits fader, moved on by one step a call; true while the fade is still running

    public void resetCreditsFader()
    {
        creditsFader.alpha = 0;
    }

    public bool fadeInCredits(float step)
    {
        creditsFader.alpha += step;
        return creditsFader.alpha < 1;
    }

    public bool fadeOutCredits(float step)
    {
        creditsFader.alpha -= step;
        return creditsFader.alpha > 0;
    }
}
