/*
 * Runs the tracing of one letter stroke by stroke with a single shared drag handle. The parts are
 * the TraceableLetterPart components under the first child, inactive ones included, in hierarchy
 * order. ShowFirstPart activates part 0, and each part's completion activates the next part, hands
 * the handle over and shows the guide circles. When the last part completes, the handle shrinks
 * away and IsCompletedRX becomes true. The color provider must be set before Init, since Subscribe
 * reads colors from it.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using MelvoRio.CantWaitToLearn.Colors;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class TraceableLetter : MonoBehaviour
    {
        public char CharacterId => character;
        public char Character => character;
        public IReactiveProperty<bool> IsCompletedRX { get; } = new ReactiveProperty<bool>();
        
        [SerializeField] private char character;
        [SerializeField] private UnityEngine.UI.Image letterOutlineImage;
        [SerializeField] private DraggableAlongBezierController sharedDraggable;
        [SerializeField] private GameObject circleAlongPathPrefab;
        
        private List<TraceableLetterPart>  traceableParts;
        private RuntimeColorProvider runtimeColorProvider;
        
        private bool inited = false;

        public async void ShowFirstPart(RuntimeColorProvider colorProvider)
        {
            // Stored before Init because Subscribe reads the colors from it on the first call.
            runtimeColorProvider = colorProvider;
            Init();
            traceableParts[0].AssignDraggable(sharedDraggable);
            traceableParts[0].gameObject.SetActive(true);
            await ShowDraggableAnimation();
            traceableParts[0].ShowCirclesAlongPath(circleAlongPathPrefab);
        }

        private void Init()
        {
            if(inited)
            {
                return;
            }

            traceableParts = transform.GetChild(0).GetComponentsInChildren<TraceableLetterPart>(true).ToList();
            // The handle stays hidden until the first pop-in animation activates it.
            sharedDraggable.gameObject.SetActive(false);
            Subscribe();
            inited = true;
        }

        private void Subscribe()
        {
            var primaryColor = runtimeColorProvider.GetColorEntryById("alverix-secondary");
            var inputBgColor = runtimeColorProvider.GetColorEntryById("alverix-input-bg");
            
            // Missing color entries leave the current colors unchanged.
            if(inputBgColor != null)
            {
                letterOutlineImage.color = inputBgColor.GetColor();
            }

            for(var i = 0; i < traceableParts.Count; i++)
            {
                if(primaryColor != null)
                {
                    traceableParts[i].SetColor(primaryColor.GetColor());
                }

                // Copied per iteration so each subscription reports its own next index. For
                // example, part 0 completing calls OnLetterPartCompleted(1).
                var nextPartIndex = i + 1;
                traceableParts[i].IsCompletedRX.Where(x => x).Subscribe(x =>
                {
                    OnLetterPartCompleted(nextPartIndex);
                }).AddTo(this);
            }
        }

        async void OnLetterPartCompleted(int nextPartIndex)
        {
            traceableParts[nextPartIndex - 1].HideCirclesAlongPath();
            if(nextPartIndex < traceableParts.Count)
            {
                // A joined next part keeps the handle in place, without the shrink and grow
                // animations.
                if(!traceableParts[nextPartIndex - 1].NextLetterPartIsJoined)
                {
                    await HideDraggableAnimation();
                }

                traceableParts[nextPartIndex].AssignDraggable(sharedDraggable);
                traceableParts[nextPartIndex].gameObject.SetActive(true);
                if(!traceableParts[nextPartIndex - 1].NextLetterPartIsJoined)
                {
                    await ShowDraggableAnimation();
                }
                await UniTask.DelayFrame(2);
                traceableParts[nextPartIndex].ShowCirclesAlongPath(circleAlongPathPrefab);
            }
            else
            {
                // After the last part the handle shrinks to zero scale, but its object stays
                // active.
                await HideDraggableAnimation();
                IsCompletedRX.Value = true;
            }
        }

        private UniTask ShowDraggableAnimation()
        {
            sharedDraggable.transform.DOKill();
            sharedDraggable.transform.localScale = Vector3.zero;
            sharedDraggable.gameObject.SetActive(true);
            // Restarts from zero scale and grows to full size over 0.6 seconds with an
            // overshooting ease.
            return sharedDraggable.transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBack).ToUniTask();
        }

        private UniTask HideDraggableAnimation()
        {
            sharedDraggable.transform.DOKill();
            return sharedDraggable.transform.DOScale(Vector3.zero, 0.6f).SetEase(Ease.OutExpo).ToUniTask();
        }
    }
}
