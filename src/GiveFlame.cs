/*
 * Gives part of the flame away by a hold: while the player is within reach, holds the give input
 * and is not too weak, a timer fills over hold seconds. When it fills, the flame loses cost fuel,
 * or is surrendered whole when all is set, and Given fires. Tick sets the near and weak flags that
 * OnGUI reads to draw the prompt and the progress bar.
 */
using UnityEngine;

public class GiveFlame : Interactable
{
    public float cost = 0.3f;
    public float hold = 1f;
    public float reach = 2.2f;
    public float minLeft = 0.02f;
    public bool all;

    public bool Done { get; private set; }
    public float Progress => Mathf.Clamp01(t / hold);
    public event System.Action Given;

    private float t;
    private bool near;
    private bool weak;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        if (Done) return;
        near = Cheb(p, transform.position) <= reach;
        // Weak means paying cost would leave less than minLeft, so with the defaults any fuel
        // below 0.32 blocks giving; the check is skipped when all is set.
        weak = !all && f.fuel < cost + minLeft;
        if (!near || !p.giveHeld || weak)
        {
            // Any break in holding, distance or fuel resets progress to zero instead of pausing
            // it.
            t = 0;
            GameAudio.Hold(this, false);
            return;
        }

        t += dt;
        GameAudio.Hold(this, true);
        if (Random.value < 0.5f) Fx.Spark(p.transform.position, 1, 2f);
        if (t < hold) return;

        // Done stops every later Tick and hides the GUI, so the gift and Given happen once.
        Done = true;
        GameAudio.Hold(this, false);
        if (all) f.Surrender(); else f.Add(-cost);
        Fx.Spark(transform.position, 30, 5f);
        Given?.Invoke();
    }

    private void OnGUI()
    {
        if (Done || !near) return;
        float w = Screen.width * 0.22f, h = Screen.height * 0.025f;
        float x = (Screen.width - w) / 2, y = Screen.height * 0.78f;
        var st = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontSize = Screen.height / 30, fontStyle = FontStyle.Italic };
        st.normal.textColor = weak ? new Color(1f, 0.5f, 0.4f) : new Color(1f, 0.82f, 0.58f);
        GUI.Label(new Rect(0, y - h * 2.4f, Screen.width, h * 2f), weak ? "Слишком слабое пламя" : Progress > 0 ? "Отдаю пламя…" : "Держи E", st);
        GUI.color = new Color(0, 0, 0, 0.65f);
        GUI.DrawTexture(new Rect(x - 3, y - 3, w + 6, h + 6), Texture2D.whiteTexture);
        GUI.color = new Color(1f, 0.6f, 0.2f);
        GUI.DrawTexture(new Rect(x, y, w * Progress, h), Texture2D.whiteTexture);
        GUI.color = Color.white;
    }
}
