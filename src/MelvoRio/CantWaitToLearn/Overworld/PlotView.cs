/*
 * Plot component whose id is its GameObject's name and whose own transform parents points of
 * interest.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Overworld
{
	public class PlotView : MonoBehaviour
	{
		public string PlotId => transform.name;
		
		public Transform PoiParent => transform;
	}
}
