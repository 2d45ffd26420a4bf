/*
 * Cycles through this object's children as a slideshow, showing one at a time at the local origin.
 * Start hides the scene description, sets the main camera's field of view to 60, and deactivates
 * and centres every child. It then splits totalTime into equal slots. The array also holds this
 * object's own transform, so it counts in the division: totalTime 10 with four children gives 10 /
 * 5 = 2 seconds each. The coroutine loops forever, skipping its own transform and wrapping the
 * index with modulo.
 */
using System.Collections;
using UnityEngine;

namespace AllIn1SpriteShader
{
    // demo script: Scroll object children to show them one by one
    public class Demo2AutoScroll : MonoBehaviour
    {
        Transform[] children;
        public float totalTime; // total time of the scroll
        public GameObject sceneDescription;

        private void Start()
        {
            sceneDescription.SetActive(false);
            Camera.main.fieldOfView = 60;
            children = GetComponentsInChildren<Transform>();

            for (int i = 0; i < children.Length; i++)
            {
                if (children[i].gameObject != this.gameObject)
                {
                    // disable all children
                    children[i].gameObject.SetActive(false);
                    children[i].localPosition = Vector3.zero;
                }
            }

            // divide total time by the number of children
            totalTime /= children.Length;

            StartCoroutine(ScrollElements());
        }

        IEnumerator ScrollElements()
        {
            int currentIndex = 0;
            while (true)
            {
                // scroll children in order
                if (children[currentIndex].gameObject != this.gameObject)
                {
                    children[currentIndex].gameObject.SetActive(true);
                    yield return new WaitForSeconds(totalTime);
                    children[currentIndex].gameObject.SetActive(false);

                    currentIndex = (currentIndex + 1) % children.Length;
                }
                else
                {
                    currentIndex = (currentIndex + 1) % children.Length;
                }
            }
        }
    }
}
