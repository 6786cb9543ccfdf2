/*
 * First-person movement for the local player. The move, look, jump, sprint and zoom fields are
 * written from outside and read every frame. Gravity and jumping feed a vertical speed, and flat
 * movement follows the body's facing at walk or sprint speed. Yaw turns the body while pitch tilts
 * the camera within a clamp, and the field of view eases toward the zoom or normal value. Nothing
 * runs for remote players or while the controller is disabled.
 */
using Mirror;
using UnityEngine;

public class PlayerMovement : NetworkBehaviour
{
    public Vector2 move;
    public Vector2 look;
    public bool jump;
    public bool sprint;
    public bool zoom;

    public GameObject Head;
    public GameObject _Camera;
    public CharacterController controller;
    Animator animator;

    public float MoveSpeed = 4.0f;
    public float SprintSpeed = 6.0f;
    public float JumpHeight = 1.2f;
    public float Gravity = -15.0f;
    public float LookSensitivity = 1.0f;
    public float PitchClamp = 85.0f;
    public float FOV = 60.0f;
    public float ZoomFOV = 30.0f;
    public float ZoomSpeed = 10.0f;

    public float _verticalVelocity;
    public float baseVerticalVelocity = -2;

    void Awake()
    {
        controller = GetComponent<CharacterController>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (!isLocalPlayer || !controller.enabled) { return; }

        bool grounded = controller.isGrounded;
        if (grounded && _verticalVelocity < 0)
        {
            // Resets fall speed to a small downward value while standing, so it does not keep
            // building up.
            _verticalVelocity = baseVerticalVelocity;
        }
        if (grounded && jump)
        {
            // Launch speed for the chosen height: JumpHeight 1.2 and Gravity -15 give sqrt(36) = 6
            // units per second.
            _verticalVelocity = Mathf.Sqrt(JumpHeight * -2f * Gravity);
            // Clearing the flag means one press gives one jump.
            jump = false;
        }
        _verticalVelocity += Gravity * Time.deltaTime;

        Vector3 velocity = (transform.right * move.x + transform.forward * move.y) * (sprint ? SprintSpeed : MoveSpeed);
        controller.Move((velocity + Vector3.up * _verticalVelocity) * Time.deltaTime);
        animator.SetFloat("Speed", velocity.magnitude);

        transform.localEulerAngles += new Vector3(0, look.x * LookSensitivity, 0);
        float pitch = _Camera.transform.localEulerAngles.x;
        // Euler x comes back in 0 to 360, so values over 180 are shifted down first. Example: 350
        // becomes -10 and then clamps within ±PitchClamp.
        pitch = (pitch > 180 ? pitch - 360 : pitch) - look.y * LookSensitivity;
        _Camera.transform.localEulerAngles = new Vector3(Mathf.Clamp(pitch, -PitchClamp, PitchClamp), 0, 0);
        // Look input is a per-frame change, cleared so it is not applied again next frame.
        look = Vector2.zero;

        Camera cam = _Camera.GetComponent<Camera>();
        if (cam)
        {
            // Moves a share of the remaining gap each frame. Example: ZoomSpeed 10 at 0.016
            // seconds per frame closes about 16% of it.
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, zoom ? ZoomFOV : FOV, ZoomSpeed * Time.deltaTime);
        }
    }
}
