/*
 * Exposes one setter per settings control that writes straight into the settings object of
 * Brains.brain, so values take effect the next time they are read. Start registers Brains as the
 * receiver of both colour pickers and shows the current colours.
 */
using UnityEngine;

public class ConfigController : MonoBehaviour
{

    public ColorPickerGenerator BackgroundColorPicker;
    public ColorPickerGenerator TextColorPicker;

// Use this for initialization
void Start()
{
    BackgroundColorPicker.targets.Add (Brains.brain.gameObject);
    TextColorPicker.targets.Add (Brains.brain.gameObject);
    BackgroundColorPicker.setColor (Brains.brain.config.backgroundColor);
    TextColorPicker.setColor(Brains.brain.config.textColor);
}

    public void SetSpin(float value)
    {
        Brains.brain.config.spinSpeed = value;
    }

    public void SetConnectionStrength(float value)
    {
        Brains.brain.config.connectionAtractionMultiplier = value;
    }
    public void SetCentriptalForce(float value)
    {
        Brains.brain.config.centriptalForceMultiplier = value;
    }
    public void SetRepellingForce(float value)
    {
        Brains.brain.config.repelingForceMultiplier = value;
    }
    public void SetCameraSpeed(float value)
    {
        Brains.brain.config.cameraSpeed = value;
    }

    public void SetZoomSpeed(float value)
    {
        Brains.brain.config.cameraScrollSpeed = value;
    }
    public void SetDrag(float value)
    {
        Brains.brain.config.dragMultiplier = value;
    }
    public void SetMouseSpin(float value)
    {
        Brains.brain.config.mouseSpinSpeed = value;
    }
    /// <summary>
    /// Distance is stored as a negative z, so 43.25 becomes -43.25, matching how ConfigLoader
    /// places the camera.
    /// </summary>
    public void SetCameraDistance(float value)
    {
        Brains.brain.config.cameraPosition.z = -value;
    }
    public void SetCameraPosition(float value)
    {
        Brains.brain.config.cameraPosition.x = value;
    }
    public void SetSecondsPerPoem(int value)
    {
        Brains.brain.config.secondsPerPoem = value;
    }

    public void saveAsDefault()
    {
        Brains.brain.config.saveAsDefault();
    }

    /// <summary>
    /// Saves the whole poem, which copies the current settings into it first.
    /// </summary>
    public void saveAsPoemConfig()
    {
        Brains.brain.Save();
    }

}
