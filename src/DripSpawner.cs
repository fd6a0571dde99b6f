/*
 * While the game is playing and the player is within activeRange, every interval it spawns a drop
 * below itself. halfWidth can spread the drop sideways, and the spawner hands its cost, gravity
 * and speed cap to the drop.
 */
using UnityEngine;

public class DripSpawner : MonoBehaviour
{
    public GameObject dropPrefab;
    public float interval = 2.2f, phase = 0, cost = 0.18f, halfWidth = 0, gravity = 25, maxSpeed = 99;
    public float TimeToDrop => interval - ph;
    public float scale = 1;
    public float activeRange = float.MaxValue;
    float ph;

    void Start() { ph = phase; }

    void Update()
    {
        var g = GameManager.I;
        if (g == null || !g.Playing || Vector2.Distance((Vector2)g.player.transform.position, (Vector2)transform.position) > activeRange) return;
        ph += Time.deltaTime;
        if (ph < interval) return;
        // Subtracting keeps the leftover time, so drops stay on the interval. phase delays or
        // advances the first drop.
        ph -= interval;
        var pos = transform.position + new Vector3(halfWidth > 0 ? Random.Range(-halfWidth, halfWidth) : 0, -0.3f, 0);
        var go = Instantiate(dropPrefab, pos, Quaternion.identity);
        go.transform.localScale *= scale;
        var d = go.GetComponent<Drop>();
        d.cost = cost; d.gravity = gravity; d.maxSpeed = maxSpeed;
    }
}
