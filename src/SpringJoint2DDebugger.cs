/*
 * Each frame draws a green debug line from this joint's anchor to the connected body's anchor,
 * each offset from its object's position, to show the spring in the Scene view.
 */
using UnityEngine;



[RequireComponent(typeof(SpringJoint2D))]
public class SpringJoint2DDebugger : MonoBehaviour
{
    void Update()
    {
        SpringJoint2D springJoint2D = GetComponent<SpringJoint2D>();
        Vector3 start = transform.position + new Vector3(springJoint2D.anchor.x, springJoint2D.anchor.y, transform.position.z);
        Vector3 end = springJoint2D.connectedBody.transform.position + new Vector3(springJoint2D.connectedAnchor.x, springJoint2D.connectedAnchor.y, springJoint2D.connectedBody.transform.position.z);

        Debug.DrawLine(start, end, Color.green);
    }
}
