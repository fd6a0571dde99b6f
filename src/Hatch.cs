/*
 * Opens when a rope with a matching id burns: it plays a sound, hides each child with steam and
 * ignores later burns.
 */
using UnityEngine;

public class Hatch : MonoBehaviour
{
    public string id;
    public bool Open { get; private set; }

    private void OnEnable() => Rope.Burned += OnBurned;
    private void OnDisable() => Rope.Burned -= OnBurned;

    private void OnBurned(string rope)
    {
        if (rope != id || Open) return;
        Open = true;
        GameAudio.Play(Snd.Hatch, transform.position);
        foreach (Transform c in transform)
        {
            c.gameObject.SetActive(false);
            Fx.Steam(c.position, 3);
        }
    }
}
