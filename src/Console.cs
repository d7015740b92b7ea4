/*
 * Runs an on-screen keyboard. Each key child's name is the text it types, uppercased while caps
 * lock is on, and it is appended to the TextConsole button. Execute passes the typed text to
 * Main.scenario.Load. The console closes on success; on failure the text is replaced with "Error".
 */
using System;
using UnityEngine;

public class Console : UIControl {
    /// <summary>
    /// Toggled by the CapsText key; it also drives that key's "on"/"off" animation.
    /// </summary>
    private bool capsLock;

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        string text = reciever.name;
        if (capsLock) {
            text = text.ToUpper();
        }
        string buffer = GetControl<UITextButton>("TextConsole").text;
        // Keys with no case here type their own name.
        switch (reciever.name) {
        case "Enter":
            text = "\n";
            break;
        case "Execute":
            // On failure the buffer becomes "Error" and nothing is appended.
            if (!Main.scenario.Load(buffer)) {
                buffer = "Error";
                text = string.Empty;
            }
            else {
                Show(false, true);
                return true;
            }
            break;
        case "CapsText":
            capsLock = !capsLock;
            if (capsLock) {
                GetControl<UISpeedButton>("Caps").PlayAnimation("on".GetHashCode());
            } else {
                GetControl<UISpeedButton>("Caps").PlayAnimation("off".GetHashCode());
            }
            return true;
        case "BackSpace":
            // Backspace on an empty buffer does nothing; otherwise it drops one character.
            if (buffer.Length == 0) {
                return true;
            }
            buffer = buffer.Remove(buffer.Length - 1);
            text = string.Empty;
            break;
        case "Close":
            Show(false, true);
            return true;
        case "Space":
            text = " ";
            break;
        // Taps on the console's own background change nothing.
        case "Console":
            return true;
        }
        GetControl<UITextButton>("TextConsole").SetTextHard(buffer + text);
        return true;
    }
}
