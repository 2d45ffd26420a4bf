/*
 * Keeps a fixed pool of ChartPoint instances under container and reuses them as a ring buffer.
 * Init rebuilds the pool for a data list, and UpdateVisibleItems hands the slots consecutive data
 * points from a given index.
 */
using System.Collections.Generic;
using UnityEngine;

    public class ChartPointsController : MonoBehaviour
    {
        [SerializeField] private ChartPoint pointPrefab;
        [SerializeField] private RectTransform container;

        private readonly List<ChartPoint> _chartPointsList = new();

        private List<Vector2> _points;
        private int _poolSize;

        public void Init(List<Vector2> data, int poolSize)
        {
            _points = data;
            // The pool is never larger than the data.
            _poolSize = Mathf.Min(data.Count, poolSize);

            if (_chartPointsList.Count != 0)
            {
                // Earlier instances are destroyed before a new pool is built.
                _chartPointsList.ForEach(point => Destroy(point.gameObject));
                _chartPointsList.Clear();
            }

            for (var i = 0; i < _poolSize; i++)
            {
                AddItem(data[i], i);
            }
        }

        private void AddItem(Vector2 position, int index)
        {            
            var point = Instantiate(pointPrefab, container);
            point.Init(position, index);
            _chartPointsList.Add(point);            
        }

        private void UpdateItemByIndex(int i, int newIndex)
        {
            // An index past the end of the data is skipped, and that slot keeps its previous
            // point.
            if (_points.Count - 1 < newIndex)
                return;
            _chartPointsList[i].Init(_points[newIndex], newIndex);
        }

        public void UpdateVisibleItems(int newIndex)
        {   
            // With poolSize 5 and newIndex 7, the start slot is 2. Slots 2, 3 and 4 get 7, 8 and
            // 9, then slots 0 and 1 get 10 and 11, so data index k always sits in slot k %
            // poolSize.
            var lastIndex = newIndex % _poolSize;
            for (var i = lastIndex; i < _poolSize; i++)
            {
                UpdateItemByIndex(i, newIndex);
                newIndex++;
            }
            for (int i = 0; i < lastIndex; i++)
            {
                UpdateItemByIndex(i, newIndex);
                newIndex++;
            }
        }
    }
