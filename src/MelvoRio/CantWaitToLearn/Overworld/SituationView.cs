/*
 * Scene component for one exercise situation: its character id, its two portraits, its infected
 * and cleared variants and the clear and show effect directors that PoiView plays. SetState drives
 * visibility from three flags. Signal receivers are fetched from the directors' GameObjects on
 * each access, so each director needs a SignalReceiver beside it.
 */
using RSG;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using MelvoRio.CantWaitToLearn.Character;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Overworld;
using MelvoRio.CantWaitToLearn.Utils;

namespace MelvoRio.CantWaitToLearn.Overworld
{
	public class SituationView : MonoBehaviour
	{
		[SerializeField] protected CharacterIdConfig characterId;
		[SerializeField] protected Sprite portraitInfected;
		[SerializeField] protected Sprite portraitCleared;
		[SerializeField] protected GameObject situationInfected;
		[SerializeField] protected GameObject situationCleared;
		[SerializeField] protected PlayableDirector clearEffectDirector;
		[SerializeField] protected PlayableDirector showEffectDirector;
		/// <summary>
		/// Local offset of the exercise-state marker from the situation, 8 units up by default.
		/// </summary>
		[SerializeField] protected Vector3 exerciseStateOffset = new Vector3(0, 8f, 0f);

		public string CharacterId => characterId.Id;

		public Sprite PortraitInfected => portraitInfected;

		public Sprite PortraitCleared => portraitCleared;
		
		public PlayableDirector ClearEffectDirector => clearEffectDirector;
		
		public PlayableDirector ShowEffectDirector => showEffectDirector;

		public SignalReceiver ClearEffectSignalReceiver => ClearEffectDirector
			.GetComponent<SignalReceiver>();
		
		public SignalReceiver ShowEffectSignalReceiver => ShowEffectDirector
			.GetComponent<SignalReceiver>();

		public Vector3 ExerciseStateOffset => exerciseStateOffset;
		
		public void Initialize(ExerciseType exerciseType) { }
		
		/// <summary>
		/// A locked situation hides its whole object. When unlocked, the infected variant shows
		/// until completion and the cleared one after it. For example, SetState(true, true) shows
		/// only the cleared variant, and SetState(true, false, true) shows neither.
		/// </summary>
		public void SetState(bool isUnlocked, bool isCompleted, bool newlyUnlocked = false)
		{
			gameObject.SetActive(isUnlocked);
			situationInfected.SetActive(!isCompleted && !newlyUnlocked);
			situationCleared.SetActive(isCompleted && !newlyUnlocked);
		}
		
	}
}
