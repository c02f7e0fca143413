using UnityEngine;

/// <summary>
/// Puts the camera at the configured position, and brings it back there after the view has been
/// dragged away.
/// </summary>
public class CameraNavigation : MonoBehaviour
{
    public static CameraNavigation instance;

    private bool bouncing = false;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        transform.position = Brains.brain.config.cameraPosition;
    }

    // Stops the camera and moves it back to its configured position at cameraSpeed units a second
    public void bounceBack()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        bouncing = true;
    }

    void Update()
    {
        if (bouncing)
        {
            Vector3 target = Brains.brain.config.cameraPosition;
            transform.position = Vector3.MoveTowards(transform.position, target, Brains.brain.config.cameraSpeed * Time.deltaTime);
            bouncing = transform.position != target;
        }
    }
}
