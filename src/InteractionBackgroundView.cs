/*
 * When hasPattern is set, picks one sprite from pattern for patternBackground using a seeded
 * System.Random, so the same seed always yields the same sprite. The seed comes from seedProvider
 * if one is assigned, and otherwise from the parent object's name. It is then multiplied by 31
 * before seeding.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionBackgroundView : MonoBehaviour
{
    [SerializeField] private bool hasPattern = false;

    [SerializeField] private Image patternBackground;
    [SerializeField] private Sprite[] pattern;
    [SerializeField] private SeedProvider seedProvider;


    private System.Random random;
    private int uniqueSeed;


    // Start is called before the first frame update
    void Start()
    {
        if (hasPattern)
        {
            if (seedProvider != null)
            {
                uniqueSeed = seedProvider.Seed;
            }
            else
            {
                uniqueSeed = GenerateSeedFromParentName();
            }

            // For example, a seed of 12 becomes 372. Multiplication is unchecked by default, so
            // large seeds wrap rather than throw.
            uniqueSeed *= 31;
            random = new System.Random(uniqueSeed);

            AssignPattern();
        }
    }

    /// <summary>
    /// Takes the first run of digits in the parent's name, so "Card12" gives 12. A name with no
    /// digits gives its length, and having no parent gives 0.
    /// </summary>
    private int GenerateSeedFromParentName()
    {
        if (transform.parent != null)
        {
            string name = transform.parent.name;
            var match = System.Text.RegularExpressions.Regex.Match(name, @"\d+");
            if (match.Success)
            {
                return int.Parse(match.Value);
            }
            return name.Length;
        }
        return 0;
    }

    private void AssignPattern()
    {
        // Next(n) returns a value from 0 to n-1, so the index stays within pattern.
        int index = random.Next(pattern.Length);
        patternBackground.sprite = pattern[index];
    }
}
