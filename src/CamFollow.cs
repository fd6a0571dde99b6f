using UnityEngine;

/// <summary>
/// Side-scrolling 3D camera that follows the flame a little ahead of where it faces. Can pan away to
/// stage a beat (Establish), then hands back. Rotation rests at exactly (11,0,0).
/// </summary>
public class CamFollow : MonoBehaviour
{
    public FlamePlayer target;
    public Vector3 offset = new(0, 3.4f, -13);
    public float minX = 8, maxX = 128;
    public static CamFollow I;
    void Awake() { I = this; }

    public bool Establishing => estT > 0;
    public void Establish(Vector3 focus, float seconds) { estFocus = focus; estT = seconds; }

    Vector3 estFocus;
    float estT;

    void LateUpdate()
    {
        if (!target) return;
        var p = target.transform.position;
        // Looks 1.5 units ahead in the facing direction, with x kept between minX and maxX.
        Vector3 want = new Vector3(Mathf.Clamp(p.x + target.face * 1.5f, minX, maxX), p.y, 0) + offset;
        // While establishing, the camera frames the focus from 34 back and ignores the offset.
        if (estT > 0) { estT -= Time.deltaTime; want = estFocus + new Vector3(0, 0, -34); }

        // Frame-rate independent easing: about 63% of the gap closes every 0.2 s.
        transform.position = Vector3.Lerp(transform.position, want, 1 - Mathf.Exp(-5 * Time.deltaTime));
        transform.rotation = Quaternion.Euler(11, 0, 0);
    }
}
