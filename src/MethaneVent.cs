/*
 * Spawns bubblePrefab on a timer that only runs while GameManager reports play; phase sets how far
 * into the first period the timer starts.
 */
using UnityEngine;

// Источник пузырей: пока идёт игра, раз в период выпускает пузырь.
public class MethaneVent : MonoBehaviour
{
    public GameObject bubblePrefab;
    public float period = 2f;
    public float phase;

    private float ph;

    private void Start() => ph = phase;

    private void Update()
    {
        if (GameManager.I == null || !GameManager.I.Playing) return;
        ph += Time.deltaTime;
        if (ph >= period)
        {
            // Subtracting period keeps the leftover time, so spawns do not drift late.
            ph -= period;
            Instantiate(bubblePrefab, transform.position, Quaternion.identity);
        }
    }
}
