/*
 * Serializable snapshot of the settings in file form, with the camera as horizontal position and
 * positive distance and colours as RGB float arrays; its field names double as the JSON keys
 * ConfigLoader reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

[System.Serializable]
public class Configuration
{
	// Code smells
	public float spinSpeed;
	public bool useToggleDrag;
	public float connectionAtractionMultiplier;
	public float centriptalForceMultiplier;
	public float repelingForceMultiplier;
	public float cameraSpeed;
	public float cameraScrollSpeed;
	public float dragMultiplier;
	public float pickingRayLength;
	public float mouseSpinSpeed;
	public float cameraHorizontalPosition;
	public float cameraDistance;
    public float secondsToRotateMode;
    public float[] backgroundColorRGB;
    public float[] textColor;
    public int secondsPerPoem; // Time in seconds per poem
}
