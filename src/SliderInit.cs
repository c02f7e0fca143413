using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one setting of the live configuration on its slider; the slider's onValueChanged calls
/// the matching ConfigController setter.
/// </summary>
public class SliderInit : MonoBehaviour
{
    // One for each ConfigController setter
    public enum Settings { Spin, ConnectionStrength, CentriptalForce, RepellingForce, CameraSpeed, ZoomSpeed, Drag, MouseSpin, CameraDistance, CameraPosition, SecondsPerPoem };
    public Settings setting;

    // Hidden sliders are missed by FindGameObjectsWithTag, so each one also updates when shown.
    void OnEnable()
    {
        updateValue();
    }

    public void updateValue()
    {
        ConfigLoader config = Brains.brain.config;
        float[] values = { config.spinSpeed, config.connectionAtractionMultiplier, config.centriptalForceMultiplier, config.repelingForceMultiplier,
            config.cameraSpeed, config.cameraScrollSpeed, config.dragMultiplier, config.mouseSpinSpeed,
            -config.cameraPosition.z, config.cameraPosition.x, config.secondsPerPoem };
        GetComponent<Slider>().value = values[(int)setting];
    }
}
