using UnityEngine;

/// <summary>Mirrors the flame's own sprite horizontally so it faces where it's walking or flying.</summary>
public class FaceFlip : MonoBehaviour
{
    public FlamePlayer player;
    SpriteRenderer sr;
    void LateUpdate()
    {
        if (!sr) sr = GetComponent<SpriteRenderer>();
        // Only a negative face flips; zero keeps the sprite unflipped.
        if (player && sr) sr.flipX = player.face < 0;
    }
}
