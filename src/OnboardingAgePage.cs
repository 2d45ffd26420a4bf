/*
 * Component with an empty Start and Update, so it adds no behavior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnboardingAgePage : MonoBehaviour
{
    void Start()
    {
       
    }

    void Update()
    {
        
    }
}
