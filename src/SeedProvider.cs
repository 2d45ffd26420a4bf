using UnityEngine;

/// <summary>
/// Gives a fixed seed, so views that share a provider pick the same random pattern.
/// </summary>
public class SeedProvider : MonoBehaviour
{
    [SerializeField] private int seed;

    public int Seed => seed;
}
