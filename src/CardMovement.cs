/*
 * Each frame while following is on, detaches the object from its parent, puts it under the mouse
 * at a fixed distance from the main camera, and eases its tilt toward the mouse's direction of
 * movement.
 */
using UnityEngine;

public class CardMovement : MonoBehaviour
{
    public int owner;
    public float speed = 1f;
    public Animation m_animation;
    public float m_cameraDistDrag;

    private float delta;
    private Vector3 posF;
    private Transform m_transform;
    private CardView m_cardView;
    private bool m_followMouse;

    void Awake()
    {
        m_transform = transform;
    }

    void Update()
    {
        if(m_followMouse)
            Follow();
    }

    void Follow()
    {
        m_transform.parent = null;
        m_followMouse = true;
        Vector3 position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_cameraDistDrag);
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(position);
        m_transform.position = worldPosition;

        // Tilt depends only on the sign of the mouse delta. Moving right gives yaw -50 and moving
        // left +50; vertical movement gives pitch of plus or minus 20; no movement gives 0.
        float yAxis = Input.GetAxis("Mouse X") != 0 ? (Mathf.Sign(Input.GetAxis("Mouse X")) * -50) : 0;
        float xAxis = Input.GetAxis("Mouse Y") != 0 ? (Mathf.Sign(Input.GetAxis("Mouse Y")) * 20) : 0;

        // When movement is on one axis or none, the slerp runs at double rate. With speed 1 at 60
        // fps the factor is about 0.033, against 0.017 when both axes move.
        if(yAxis == 0 || xAxis == 0)
        {
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, Quaternion.Euler(xAxis, yAxis, 0), Time.deltaTime * speed * 2);
        }
        else
        {
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, Quaternion.Euler(xAxis, yAxis, 0), Time.deltaTime * speed);
        }
    }
}
