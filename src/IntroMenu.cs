/*
 * Shows the intro screen until showTime seconds have passed since it was shown, or until a tap
 * begins, then opens the main menu and hides.
 */
using UnityEngine;

public class IntroMenu : UIControl {
    private const float showTime = 4f;

    private float introStartTime;

    public override void Show(bool show, bool attenuate = true) {
        base.Show(show, attenuate);
        // The start time is reset on hide as well as on show; only the visible case is checked.
        introStartTime = Main.instance.TimeSinceAppStart();
    }

    public override void SceneObjectUpdate() {
        base.SceneObjectUpdate();
        // Measured in TimeSinceAppStart units against showTime.
        if (Visible && Main.instance.TimeSinceAppStart() - introStartTime >= showTime) {
            Main.ui.ShowMainMenu();
            Show(false, true);
        }
    }

    public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        Main.ui.ShowMainMenu();
        Show(false, true);
        return true;
    }
}
