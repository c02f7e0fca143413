/*
 * Holds the live tuning values for physics, camera, colours and playlist timing. They come either
 * from a JSON settings file parsed with SimpleJSON or from built-in defaults. They are copied to
 * and from the serializable Configuration, which is what poem files and saved defaults hold. The
 * camera is kept as a Vector3 whose x is the horizontal offset and whose z is the negated
 * distance, and colours as Color values stored in Configuration as three-float RGB arrays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using SimpleJSON;

public class ConfigLoader
{
	/// <summary>
	/// Full path of the settings file, set by the file constructor and by saveAsDefault.
	/// </summary>
	public string configFile;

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
	public Vector3 cameraPosition;
    public float secondsToRotateMode;
    public Color backgroundColor;
    public Color textColor; // default color for nodes and connectors
    // Time in seconds each poem is shown in playlist mode
    public int secondsPerPoem; 

	/// <summary>
	/// Both the stored path and the read resolve filename against the current working directory. A
	/// missing file throws from File.ReadAllText, and Brains catches that and uses the defaults
	/// instead.
	/// </summary>
	public ConfigLoader(string filename)
	{
        string path = Path.GetFullPath(".");
        configFile = path + "/" + filename;

		string file_content = File.ReadAllText(filename);
		
		JSONNode jObj = JSONNode.Parse(file_content);
		
		spinSpeed = jObj["spinSpeed"].AsFloat;
		useToggleDrag = jObj["useToggleDrag"].AsBool;
		connectionAtractionMultiplier = jObj["connectionAtractionMultiplier"].AsFloat;
		centriptalForceMultiplier = jObj["centriptalForceMultiplier"].AsFloat;
		repelingForceMultiplier = jObj["repelingForceMultiplier"].AsFloat;
		cameraSpeed = jObj["cameraSpeed"].AsFloat;
        cameraScrollSpeed = jObj["cameraScrollSpeed"].AsFloat;
        dragMultiplier = jObj["dragMultiplier"].AsFloat;
        pickingRayLength = jObj["pickingRayLength"].AsFloat;
        mouseSpinSpeed = jObj["mouseSpinSpeed"].AsFloat;
		// The camera stays at y 0 on the negative z side: a cameraDistance of 43.25 gives z
		// -43.25.
		cameraPosition = new Vector3 (jObj ["cameraHorizontalPosition"].AsFloat, 0, -jObj ["cameraDistance"].AsFloat);
        secondsToRotateMode = jObj["secondsToRotateMode"].AsFloat;
        // Colours are read as three-element RGB arrays; the three-argument Color constructor
        // leaves alpha at 1.
        backgroundColor = new Color(jObj["backgroundColorRGB"][0].AsFloat, jObj["backgroundColorRGB"][1].AsFloat, jObj["backgroundColorRGB"][2].AsFloat);
        textColor = new Color(jObj["textColor"][0].AsFloat, jObj["textColor"][1].AsFloat, jObj["textColor"][2].AsFloat);
        secondsPerPoem = jObj["secondsPerPoem"].AsInt;
    }

    /// <summary>
    /// Defaults used when no settings file can be read, laid out the same way as by the file
    /// constructor, including the negative camera z.
    /// </summary>
    public ConfigLoader()
    {
        this.spinSpeed = 4;
        this.useToggleDrag = false;
        this.connectionAtractionMultiplier = 0.2f;
        this.centriptalForceMultiplier = 1;
        this.repelingForceMultiplier = 2;
        this.cameraSpeed = 20;
        this.cameraScrollSpeed = 30;
        this.dragMultiplier = 10;
        this.pickingRayLength = 400;
        this.mouseSpinSpeed = 0.4f;
        this.secondsToRotateMode = 10;
        this.cameraPosition = new Vector3(19.6f, 0f, -43.25f);
        this.backgroundColor = new Color(210f / 255f, 210f / 255f, 210f / 255f); //grey
        this.textColor = new Color(50f / 255f, 50f / 255f, 50f / 255f); //black
        this.secondsPerPoem = 60;
    }

    public Configuration getConfigurationObject()
    {
        Configuration config = new Configuration();

        config.spinSpeed = this.spinSpeed; // Code smells
        config.useToggleDrag = this.useToggleDrag;
        config.connectionAtractionMultiplier = this.connectionAtractionMultiplier;
        config.centriptalForceMultiplier = this.centriptalForceMultiplier;
        config.repelingForceMultiplier = this.repelingForceMultiplier;
        config.cameraSpeed = this.cameraSpeed;
        config.cameraScrollSpeed = this.cameraScrollSpeed;
        config.dragMultiplier = this.dragMultiplier;
        config.pickingRayLength = this.pickingRayLength;
        config.mouseSpinSpeed = this.mouseSpinSpeed;
        // Distance is turned back into a positive number: z -43.25 is saved as 43.25.
        config.cameraHorizontalPosition = this.cameraPosition.x;
        config.cameraDistance = -this.cameraPosition.z;
        config.secondsToRotateMode = this.secondsToRotateMode;
        config.backgroundColorRGB = new float[3];
        config.textColor = new float[3];
        config.backgroundColorRGB[0] = this.backgroundColor.r;
        config.backgroundColorRGB[1] = this.backgroundColor.g;
        config.backgroundColorRGB[2] = this.backgroundColor.b;
        config.textColor[0] = this.textColor.r;
        config.textColor[1] = this.textColor.g;
        config.textColor[2] = this.textColor.b;
        //Protect against zero time in seconds per poem
        config.secondsPerPoem = secondsPerPoem > 0 ? secondsPerPoem : 60;

        return config;
    }

    /// <summary>
    /// Takes settings from a poem; cameraPosition.y is left as it is, and both colour arrays need
    /// at least three entries.
    /// </summary>
    public void setConfigurationObject(Configuration conf)
    {
        this.spinSpeed = conf.spinSpeed; // Code smells
        this.useToggleDrag = conf.useToggleDrag;
        this.connectionAtractionMultiplier = conf.connectionAtractionMultiplier;
        this.centriptalForceMultiplier = conf.centriptalForceMultiplier;
        this.repelingForceMultiplier = conf.repelingForceMultiplier;
        this.cameraSpeed = conf.cameraSpeed;
        this.cameraScrollSpeed = conf.cameraScrollSpeed;
        this.dragMultiplier = conf.dragMultiplier;
        this.pickingRayLength = conf.pickingRayLength;
        this.mouseSpinSpeed = conf.mouseSpinSpeed;
        this.cameraPosition.x = conf.cameraHorizontalPosition;
        this.cameraPosition.z = -conf.cameraDistance;
        this.secondsToRotateMode = conf.secondsToRotateMode;
        this.backgroundColor = new Color(conf.backgroundColorRGB[0], conf.backgroundColorRGB[1], conf.backgroundColorRGB[2]);
        this.textColor = new Color(conf.textColor[0], conf.textColor[1], conf.textColor[2]);
        //Protect against setting seconds per poem to zero when a poem has none and the default has none
        if (conf.secondsPerPoem > 0)
        {
            this.secondsPerPoem = conf.secondsPerPoem;
        }
        else if (this.secondsPerPoem == 0)
        {
            // For example, a poem value of 0 with a current 30 keeps 30, while 0 with a current 0
            // gives 60.
            this.secondsPerPoem = 60;
        }
    }

   
    /// <summary>
    /// Writes the current values to config.json in the working directory with Unity's JsonUtility.
    /// The Configuration field names are the same keys the file constructor reads, so the file
    /// loads back on the next start.
    /// </summary>
    public void saveAsDefault()
    {
        string path = Path.GetFullPath(".");
        configFile = path + "/config.json";

        Configuration config = getConfigurationObject();

        string configJson = JsonUtility.ToJson(config);

        File.WriteAllText(configFile, configJson);
    }
}
