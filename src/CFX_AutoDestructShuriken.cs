using UnityEngine;
using System.Collections;

/// <summary>
/// Simple helper script to call particle deletion from the shuriken script
/// * Attach to the parent system
/// * When the particle system goes to sleep (b/c there are no more alive particles), the gameObject will be removed from the scene.
/// </summary>
[RequireComponent(typeof(ParticleSystem))] 
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive ()
	{
		// Polls every half second, not every frame. IsAlive(true) includes child systems, so a
		// living child keeps the object around.
		do
        {
			yield return new WaitForSeconds(0.5f);
        }
		while(GetComponent<ParticleSystem>().IsAlive(true) == true);
		if(OnlyDeactivate)
			this.gameObject.SetActive(false);
		else
			GameObject.Destroy(this.gameObject);

	}

}
