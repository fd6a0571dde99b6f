/*
 * Lights once when the player comes within 0.95 of a point just above it. Lighting sets a
 * checkpoint, adds 0.5 to the flame and throws sparks. Once lit, it warms the flame within 1.65
 * and flickers.
 */
using UnityEngine;

/// <summary>Lights when the flame walks up to it, setting a checkpoint; stays lit as a warm zone.</summary>
public class Candle : Interactable
{
    public bool lit;
    public Light lightSrc;
    public GameObject flameVis;
    float baseIntensity;

    /// <summary>
    /// Saves the set intensity before the flicker starts scaling it.
    /// </summary>
    void Start() { baseIntensity = lightSrc ? lightSrc.intensity : 0; Apply(); }

    void Apply()
    {
        if (lightSrc) lightSrc.enabled = lit;
        if (flameVis) flameVis.SetActive(lit);
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        Vector3 pos = transform.position + Vector3.up * 0.3f;
        float d = Vector3.Distance(p.transform.position, pos);
        if (!lit && d < 0.95f)
        {
            lit = true; Apply();
            GameAudio.Play(Snd.Candle, pos);
            GameManager.I.SetCheckpoint(transform.position + Vector3.up * 0.5f);
            f.Add(0.50f);
            Fx.Spark(pos, 24, 4);
        }
        else if (lit && d < 1.65f) f.Warm();
    }

    void Update()
    {
        // Intensity swings 8% each way; adding x keeps neighbouring candles out of step.
        if (lit && lightSrc) lightSrc.intensity = baseIntensity * (1 + 0.08f * Mathf.Sin(Time.time * 14 + transform.position.x));
    }
}
