/*
 * Shows one sprite from hints, picked by HintState, and turns it each LateUpdate to match the main
 * camera's orientation. With autoHide it begins fading after displayTime; HideHint disables the
 * sprite at once.
 */
using System.Collections;
using UnityEngine;

public class HintDisplay : MonoBehaviour
{
    public enum HintState
    {
        Nekkid,
        AlreadyHaveOne,
        TooSmall,
        JustRight,
        Warning,
        Danger,
    }

    public Sprite[] hints;

    private HintState? currentState;
    private SpriteRenderer hintSprite;
    private Hashtable hideTween;

    private float displayTime = 1.5f;

    private bool fade;

    private void Awake()
    {
        hintSprite = GetComponent<SpriteRenderer>();

    }

    public void SetHint(HintState state, bool autoHide)
    {
        // Repeating the shown state does nothing, so a repeat call neither redraws the sprite
        // nor schedules another auto-hide.
        if (currentState != state)
        {
            ResetHint();
            hintSprite.enabled = true;
            currentState = state;
            hintSprite.color = Color.white;
            // The hints array must follow the enum order: Danger uses element 5.
            hintSprite.sprite = hints[(int)state];
            if (autoHide)
                Invoke("StartFade", displayTime);
        }
    }

    void StartFade()
    {
        fade = true;
    }

    public void HideHint()
    {
        fade = false;
        hintSprite.enabled = false;
        // Clearing the state lets the next SetHint show the same hint again.
        currentState = null;
    }

    private void ResetHint()
    {
        fade = false;
        hintSprite.color = Color.white;
    }

    private void Update()
    {
        if (fade)
        {
            var color = hintSprite.color;
            // Alpha halves every frame, so after ten frames it is about 0.001. The fade speed
            // depends on the frame rate.
            color.a *= 0.5f;
            hintSprite.color = color;
        }
        else
        {
            // When not fading, the colour is forced back to opaque white every frame.
            ResetHint();
        }
    }


    private void LateUpdate()
    {
        // The sprite copies the camera's rotation rather than pointing at the camera's position,
        // so every hint stays parallel to the view plane.
        transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
                Camera.main.transform.rotation * Vector3.up);
    }
}
