/*
 * Plays a credits sequence over the children named screen1 through screenN. Begin counts the
 * screens, hides them all and sets the timer to 1 so the next update advances. Each update steps
 * `time` forward at the current screen's frameRate and scrolls that screen's content. Whenever
 * `time` reaches 1, it moves to the next screen and starts the PLAY animation on the screen's
 * children. After the last screen the whole control hides, and the attached audio plays only while
 * it is shown.
 */
using UnityEngine;

public class Credits : UIControl {
    private int numFrames;

    /// <summary>
    /// Zero-based index of the screen shown; -1 means no screen has been shown yet.
    /// </summary>
    private int currentFrame;

    /// <summary>
    /// Progress through the current screen, from just above 0 up to 1; reaching 1 triggers the next
    /// screen.
    /// </summary>
    private float time;

    public override void Show(bool show, bool attenuate = true) {
        base.Show(show, attenuate);
        if (!show) {
            GetComponent<AudioSource>().Stop();
        } else {
            GetComponent<AudioSource>().volume = Main.instance.SettingsGetVolume();
            GetComponent<AudioSource>().Play();
        }
    }

    public void Begin(bool skipQuitScreen) {
        numFrames = 0;
        currentFrame = -1;
        // Starting at 0 makes the first advance hide screen1 and show screen2, so screen1 is
        // skipped.
        if (skipQuitScreen) {
            currentFrame++;
        }
        // Screens are counted until the first missing name, so the numbering must have no gaps.
        while (true) {
            UIControl control = GetControl("screen"+(numFrames + 1), false);
            if (null == control) {
                break;
            }
            numFrames++;
        }
        for (int i = 0; i < numFrames; i++) {
            UIControl control = GetControl("screen"+(i + 1), false);
            control.Show(false, false);
        }
        // Makes the first SceneObjectUpdate advance straight to a screen.
        time = 1f;
        Show(true, false);
    }

    public override void SceneObjectUpdate() {
        base.SceneObjectUpdate();
        if (!Visible) {
            return;
        }
        // The exact comparison works because the clamp below and Skip both set `time` to exactly
        // 1.
        if (time == 1f) {
            // Once the last screen ends, the credits hide themselves.
            if (currentFrame + 1 >= numFrames) {
                Show(false, true);
                return;
            }
            if (currentFrame >= 0){
                GetControl("screen"+(currentFrame+1), false).Show(false, true);
            }
            currentFrame++;
            time = 0f;
            GetControl("screen"+(currentFrame+1), false).Show(true, true);
            UIControl screen = GetControl("screen"+(currentFrame+1), false);
            for (int i = 0; i < screen.transform.childCount; i++) {
                AnimatedSceneObject component = screen.transform.GetChild(i).GetComponent<AnimatedSceneObject>();
                if (null != component) {
                    component.PlayAnimation("PLAY".GetHashCode());
                }
            }
            // Animations under the screen's "content" child are started as well, if that child
            // exists.
            screen = screen.GetControl("content", false);
            if (null != screen) {
                for (int i = 0; i < screen.transform.childCount; i++) {
                    AnimatedSceneObject component = screen.transform.GetChild(i).GetComponent<AnimatedSceneObject>();
                    if (null != component) {
                        component.PlayAnimation("PLAY".GetHashCode());
                    }
                }
            }
        }
        if (currentFrame >= 0 && currentFrame < numFrames) {
            CreditsScreen creditsScreen = GetControl<CreditsScreen>("screen"+(currentFrame+1));
            // With the default frameRate of 0.5, a screen lasts about two seconds.
            time += Time.smoothDeltaTime * creditsScreen.frameRate;
            if (creditsScreen.scroll > 0f) {
                UIControl control = creditsScreen.GetControl("content", false);
                Vector3 localPosition = control.gameObject.transform.localPosition;
                // Content rises in proportion to progress; with scroll 1 it moves by the screen
                // renderer's full height over the screen's duration.
                localPosition.y = time * creditsScreen.scroll * creditsScreen.GetComponent<Renderer>().bounds.size.y;
                control.gameObject.transform.localPosition = localPosition;
            }
        }
        // The upper bound of 1 is what makes the equality check above fire on the next update.
        time = Utils.Clamp(time, Mathf.Epsilon, 1f);
    }

    /// <summary>
    /// On each screen, the RUS child shows only for Russian and the ENG child only for other
    /// languages.
    /// </summary>
    public override void UpdateText() {
        base.UpdateText();
        bool russian = Main.Lang.RU == Main.instance.language;
        int screenNumber = 1;
        while (true) {
            UIControl control = GetControl("screen" + screenNumber, false);
            if (null == control) {
                break;
            }
            UIControl rus = GetControl("screen" + screenNumber + "/RUS", false);
            UIControl eng = GetControl("screen" + screenNumber + "/ENG", false);
            if (null != rus) {
                rus.Show(russian, false);
            }
            if (null != eng) {
                eng.Show(!russian, false);
            }
            screenNumber++;
        }
    }

    /// <summary>
    /// Ends the current screen early; the next update advances.
    /// </summary>
    public void Skip() {
        time = 1f;
    }

    public override bool OnUIEvent(string eventName) {
        return false;
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        Skip();
        return true;
    }
}
