/*
 * Logs every axis move, button press and button release that PadInput reports through its static
 * events, and polls device 1 each frame to log A presses and draw its button states and stick
 * values in an on-screen overlay.
 */
using UnityEngine;
using Arugula.Peripherals;

public class PadInputExample : MonoBehaviour
{
    void Start()
    {
        PadInput.OnAnyAxisMoved   += PadInput_OnAnyAxisMoved;
        PadInput.OnAnyButtonPressed   += PadInput_OnAnyButtonPressed;
        PadInput.OnAnyButtonReleased  += PadInput_OnAnyButtonReleased;
    }

    void OnDestroy()
    {
        // The events are static and outlive this component, so removing the handlers stops them
        // from calling into a destroyed object.
        PadInput.OnAnyAxisMoved   -= PadInput_OnAnyAxisMoved;
        PadInput.OnAnyButtonPressed   -= PadInput_OnAnyButtonPressed;
        PadInput.OnAnyButtonReleased  -= PadInput_OnAnyButtonReleased;
    }

    void PadInput_OnAnyButtonReleased(PadInput.Device device, PadInput.Device.Button button)
    {
        // Release events also log the button's PressedDuration.
        Debug.Log(device + " : " + button + " : " + button.PressedDuration);
    }

    void PadInput_OnAnyButtonPressed(PadInput.Device device, PadInput.Device.Button button)
    {
        Debug.Log(device + " : " + button);
    }

    void PadInput_OnAnyAxisMoved(PadInput.Device device, PadInput.Device.Analog analog)
    {
        // Unlike the button handlers, this logs only the device's index.
        Debug.Log(device.index + " : " + analog);
    }

    void Update()
    {
        // Polling device 1 directly works alongside the events; the device and button are looked
        // up again on every call.
        if (PadInput.GetDevice(1).GetButton(PadInput.ButtonType.A).WasPressed)
        {
            Debug.Log("A Was Pressed");
        }
    }

    void OnGUI()
    {
        // OnGUI can run several times per frame, so these lookups repeat on each call.
        GUILayout.Label("A " + PadInput.GetDevice(1).GetButton (PadInput.ButtonType.A).Pressed);
        GUILayout.Label("B " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.B).Pressed);
        GUILayout.Label("X " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.X).Pressed);
        GUILayout.Label("Y " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.Y).Pressed);
        GUILayout.Label("LBumper " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.LeftBumper).Pressed);
        GUILayout.Label("RBumper " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.RightBumper).Pressed);
        GUILayout.Label("Start " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.Start).Pressed);
        GUILayout.Label("Select " + PadInput.GetDevice(1).GetButton(PadInput.ButtonType.Select).Pressed);
       
        GUILayout.Label("Left " + PadInput.GetDevice(1).LeftStick.Value);
        GUILayout.Label("Right " + PadInput.GetDevice(1).RightStick.Value);
    }

}
