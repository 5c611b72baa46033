/*
 * During play, reads the left stick of PadInput device 1 to turn the player model in Update and
 * set the rigidbody velocity in FixedUpdate. The Start button starts a game and the A button
 * toggles endless mode, both through GameManager.
 */
using Arugula.Peripherals;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public GameObject player;
    public Rigidbody playerRB;
    public float maxMoveSpeed = 1.0f;

    private PadInput.Device.Stick stick;
    private PadInput.Device.Button attack;
    private PadInput.Device.Button start;

    private const float rotationSpeed = 10.0f;

    void Start()
    {
        stick = PadInput.GetDevice(1).LeftStick;
        attack = PadInput.GetDevice(1).GetButton(PadInput.ButtonType.A);
        start = PadInput.GetDevice(1).GetButton(PadInput.ButtonType.Start);
        attack.OnPressed += Attack_OnPressed;
        start.OnPressed += Start_OnPressed;
    }

    private void Start_OnPressed(PadInput.Device.Button button)
    {
        GameManager.Instance.StartGame();
    }

    private void Attack_OnPressed(PadInput.Device.Button button)
    {
        GameManager.Instance.ToggleEndlessMode();
    }

    void Update()
    {
        if (GameManager.Instance.IsPlaying)
        {
            if (stick.Value.magnitude > 0)
            {
                // Stick Y maps to world z, so pushing up moves the player along +z.
                Quaternion lookRotation = Quaternion.LookRotation(new Vector3(stick.X, 0, stick.Y).normalized, Vector3.up);
                // The blend factor is 10 × deltaTime, about 0.17 per frame at 60 fps, so the turn
                // eases in.
                player.transform.rotation = Quaternion.Lerp(player.transform.rotation, lookRotation, rotationSpeed * Time.deltaTime);
            }
        }
    }

    private void FixedUpdate()
    {
        if (GameManager.Instance.IsPlaying)
        {
            // Normalizing means any stick tilt gives full speed.
            Vector3 dir = new Vector3(stick.X, 0, stick.Y).normalized;

            if (dir.magnitude > 0)
            {
                // The speed is scaled by the player's SpeedModifier.
                playerRB.velocity = maxMoveSpeed * dir * GameManager.Instance.player.SpeedModifier;
            }
            else
            {
                // With no input, velocity decays by 5% each physics step instead of stopping at
                // once.
                playerRB.velocity *= 0.95f;
            }
        }
    }

    public void Stop()
    {
        playerRB.velocity = Vector3.zero;
    }
}
