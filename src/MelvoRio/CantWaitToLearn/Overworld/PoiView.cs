/*
 * Point-of-interest component that holds an exercise situation and its state marker, and drives
 * the timeline effects for a newly completed or newly unlocked exercise. AddSituation must run
 * first, because every other method reads the views and the InfectedAreaPosition it stores. Each
 * effect takes two calls. The Prepare method binds animators to the director, sets the starting
 * state and evaluates the first frame. The Play method switches to the end state on the director's
 * first signal and returns the director's OnCompletePromise.
 */
using DG.Tweening;
using RSG;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Utils;

namespace MelvoRio.CantWaitToLearn.Overworld
{
	public class PoiView : MonoBehaviour
	{
		/// <summary>
		/// Baked instances keep their scene name; the others are renamed in Initialize.
		/// </summary>
		[SerializeField] protected bool isBakedPoi = false;
		[SerializeField] protected string poiId;
		[SerializeField] protected string poiType;
		[SerializeField] protected Transform exerciseSituationParent;

		protected SituationView situationView;
		protected ExerciseStateView stateView;
		protected InfectedAreaPosition infectedArea;
		protected SignalReceiver signalReceiver;
		
		public string Id => poiId;

		public string PoiType => poiType;

		public Transform ExerciseSituationTransform => exerciseSituationParent;

		public bool IsBakedPoi => isBakedPoi;
		
		private bool IsNotBakedPoi => !isBakedPoi;
		
		/// <summary>
		/// For a non-baked POI, a poiType of "farm" with id "7" renames the object to "farm#7".
		/// </summary>
		public void Initialize(string id)
		{
			this.poiId = id;
			
			if (IsNotBakedPoi)
			{
				name = $"{poiType}#{id}";
			}
		}

		public void AddSituation(SituationView situationView, ExerciseStateView stateView, bool isCompleted, float areaRadius)
		{
			this.situationView = situationView;
			this.stateView = stateView;
			
			// The state view is parented under the situation, so both move with the situation.
			SetParent(this.situationView, exerciseSituationParent);
			SetParent(this.stateView, this.situationView.transform);
			
			// Set after SetParent has zeroed the local position, so the offset survives; by
			// default SituationView places it 8 units up.
			stateView.transform.localPosition = situationView.ExerciseStateOffset;
			
			infectedArea = situationView.GetOrAddComponent<InfectedAreaPosition>();
			// The infected area starts inactive only for exercises that are already completed.
			infectedArea.Active = !isCompleted;
			infectedArea.OriginalRadius = areaRadius;
		}
		
		public void PrepareNewlyCompleted()
		{
			var director = situationView.ClearEffectDirector;
			var infectedAreaAnimator = infectedArea.GetOrAddComponent<Animator>();
			var exerciseStateAnimator = stateView.GetOrAddComponent<Animator>();
			
			director.SetGenericBinding("InfectedAreaAnimator", infectedAreaAnimator);
			director.SetGenericBinding("ExerciseStateAnimator", exerciseStateAnimator);
			
			// The infected area is forced active for the effect even though the exercise is done;
			// PlayNewlyCompleted turns it off when the director's promise resolves.
			infectedArea.Active = true;
			situationView.SetState(true, false);
			stateView.SetState(true, 0);

			// Rewinding to time 0 and evaluating shows the timeline's first frame before Play is
			// called.
			director.time = 0;
			director.Evaluate();
		}

		public IPromise PlayNewlyCompleted(int score)
		{
			var director = situationView.ClearEffectDirector;

			// Only the first firing of reaction 0 switches the views to the cleared state. The
			// subscription ends if this object is destroyed first.
			situationView.ClearEffectSignalReceiver.GetReactionAtIndex(0)
				.AsObservable()
				.First()
				.TakeUntilDestroy(this)
				.Subscribe(_ =>
				{
					situationView.SetState(true, true);
					// The score is shown only at the signal; PrepareNewlyCompleted showed 0.
					stateView.SetState(true, score, true);
				});

			director.Evaluate();
			director.Play();
			
			return director.OnCompletePromise()
				.Then(() =>
				{
					infectedArea.Active = false;
				});
		}

		public void PrepareNewlyUnlocked()
		{
			var director = situationView.ShowEffectDirector;
			var infectedAreaAnimator = infectedArea.GetOrAddComponent<Animator>();
			var exerciseStateAnimator = stateView.GetOrAddComponent<Animator>();
			
			director.SetGenericBinding("InfectedAreaAnimator", infectedAreaAnimator);
			director.SetGenericBinding("ExerciseStateAnimator", exerciseStateAnimator);
			
			infectedArea.Active = true;
			// With newlyUnlocked true, the situation object is visible but both its infected and
			// cleared variants stay hidden until the signal.
			situationView.SetState(true, false, true);
			stateView.SetState(true, 0);

			director.time = 0;
			director.Evaluate();
		}

		public IPromise PlayNewlyUnlocked(System.Action onSignalReceived = null)
		{
			var director = situationView.ShowEffectDirector;

			situationView.ShowEffectSignalReceiver.GetReactionAtIndex(0)
				.AsObservable()
				.First()
				.TakeUntilDestroy(this)
				.Subscribe(_ =>
				{
					// The caller's callback runs before the views switch to the unlocked,
					// not-completed state.
					onSignalReceived?.Invoke();
					situationView.SetState(true, false);
					stateView.SetState(true, 0);
				});

			director.Evaluate();
			director.Play();

			return director.OnCompletePromise();
		}
		
		/// <summary>
		/// Keeps local values when reparenting, then zeroes local position and rotation so the
		/// child sits at the parent's origin.
		/// </summary>
		protected void SetParent(Component component, Transform parent)
		{
			var t = component.transform;
			t.SetParent(parent, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
		}
	}
}
