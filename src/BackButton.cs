using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MelvoRio.CantWaitToLearn.Utils;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class BackButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
