/*
 * Attaches the second DistanceJoint2D on secondPipe to the gun body at zero distance when
 * something enters this trigger, and turns the joint off on exit. While travelling is set, a
 * second enter does not reattach, and an exit with no enter before it does nothing.
 */
using UnityEngine;

public class PlatformWheelCaptureScript : MonoBehaviour
{

    public Rigidbody2D gun;

    public GameObject secondPipe;


    private DistanceJoint2D secondJoint;

    bool travelling;

    bool travelOver;
    // Start is called before the first frame update
    void Awake()
    {
        // Index 1 picks the second joint, so secondPipe needs at least two DistanceJoint2D
        // components.
        secondJoint = secondPipe.GetComponents<DistanceJoint2D>()[1];   
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D c)
    {
        if (travelling && !travelOver)
        {
            return;
        }
        travelling = true;
        secondJoint.enabled = true;
        secondJoint.connectedBody = gun;
        secondJoint.connectedAnchor = Vector2.zero;
        secondJoint.distance = 0f;
    }

    void OnTriggerExit2D(Collider2D c)
    {
        if (!travelling || travelOver)
        {
            return;
        }

        secondJoint.enabled = false;
        travelling = false;
        travelOver = false;


    }
}
