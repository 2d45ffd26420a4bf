// Stand-in for DOTween's Sequence: tweens, intervals and callbacks placed on one timeline.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public float State = -1f; // -1 before its start, else the time reached inside it
        }

        private readonly List<Item> items = new List<Item>(); // in time order
        private float lastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastInsert, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            // Unlike DOTween, which refuses new items once a Sequence has started, this stub never
            // checks that, so it also accepts tweens and callbacks while the Sequence is already
            // playing.
            if (t == null || t == this || t.parent != null || !t.active)
            {
                Debug.LogWarning("DOTween: a tween that is null, killed or already in a Sequence can't be added to a Sequence.");
                return this;
            }
            TweenManager.Remove(t);
            t.parent = this;
            t.playing = true;
            Add(new Item { At = atPosition, Tween = t });
            duration = Math.Max(duration, atPosition + t.Span);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback != null) Add(new Item { At = atPosition, Callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        private void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].At > item.At) i--;
            items.Insert(i, item);
            lastInsert = item.At;
        }

        protected override void Startup() { }

        // Places the timeline at k (0..1 of its length): what moved back is rewound last-first, then what
        // moved forward plays in time order; callbacks fire when reached going forward.
        protected override void Apply(float k)
        {
            if (k > 1f) k -= (float)Math.Ceiling(k - 1f);
            float pos = Mathf.Clamp01(k) * duration;
            var states = new float[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                var it = items[i];
                float local = pos - it.At;
                states[i] = local < 0f ? -1f : it.Tween != null ? Math.Min(local, it.Tween.Span) : 0f;
            }
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var it = items[i];
                if (states[i] >= it.State) continue;
                it.State = states[i];
                if (it.Tween == null || !it.Tween.TargetAlive) continue;
                if (states[i] >= 0f) it.Tween.Goto(states[i]);
                else if (it.Tween.started) it.Tween.Goto(0f);
            }
            for (int i = 0; i < items.Count; i++)
            {
                var it = items[i];
                if (states[i] <= it.State) continue;
                bool reached = it.State < 0f;
                it.State = states[i];
                if (it.Tween == null) { if (reached) Fire(it.Callback); }
                else if (it.Tween.TargetAlive) it.Tween.Goto(states[i]);
            }
        }

        internal override void OnKilled()
        {
            foreach (var it in items) it.Tween?.SignalFinished();
        }
    }
}
