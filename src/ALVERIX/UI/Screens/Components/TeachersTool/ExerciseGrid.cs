/*
 * Shows one tile per exercise. Init must run before tiles are added: it stores the image provider
 * and prepares the ToggleGroup that every tile joins. That shared group keeps at most one tile on.
 * allowSwitchOff lets all tiles be off. AddRangeAsync creates tiles in sequence and forwards each
 * tile's selection as ExerciseSelected. Clear unsubscribes and destroys them. Setting
 * IsInteractable applies to every tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.Components.TeachersTool
{
    /// <summary>
    /// Grid of exercise tiles of one lesson; a tile click raises ExerciseSelected.
    /// </summary>
    public class ExerciseGrid : MonoBehaviour
    {
        [SerializeField] private ExerciseGridItem _itemPrefab;

        private readonly List<ExerciseGridItem> _items = new List<ExerciseGridItem>();
        private GamesPerBuildingImageProvider _gamesPerBuildingImageProvider;
        private ToggleGroup _toggleGroup;

        public event Action<ButtonConfig> ExerciseSelected;

        public bool IsInteractable
        {
            // True only when every tile is interactable, and also true when there are no tiles.
            get => _items.All(item => item.IsInteractable);
            set => _items.ForEach(item => item.IsInteractable = value);
        }

        public void Init(GamesPerBuildingImageProvider gamesPerBuildingImageProvider)
        {
            _gamesPerBuildingImageProvider = gamesPerBuildingImageProvider;
            // Reuses a group already on this object or adds one.
            _toggleGroup = GetComponent<ToggleGroup>() ?? gameObject.AddComponent<ToggleGroup>();
            _toggleGroup.allowSwitchOff = true;
        }

        /// <summary>
        /// Adds a tile per exercise: the selected one starts on, the ones listed in
        /// exercisesWithProgress get an outline (null lists none).
        /// </summary>
        public async UniTask AddRangeAsync(IEnumerable<ButtonConfig> exercises, string assessmentName,
            string selectedExerciseId = null, IEnumerable<string> exercisesWithProgress = null)
        {
            // Materialized once so the Contains check below does not re-enumerate the source for
            // every tile.
            var withProgress = exercisesWithProgress?.ToList();
            foreach (var exercise in exercises)
            {
                // Tiles are appended after any existing ones; callers Clear first to replace the
                // grid.
                var item = Instantiate(_itemPrefab, transform);
                item.name = exercise.ExerciseId;
                item.gameObject.SetActive(true);
                _items.Add(item);
                item.ExerciseSelected += OnExerciseSelected;
                // Tiles initialize one at a time. If one throws, tiles already added stay in
                // _items and are removed by Clear. Example: exercise "e2" with selectedExerciseId
                // "e2" starts on; a null progress list gives no outlines.
                await item.InitAsync(exercise, _gamesPerBuildingImageProvider, assessmentName, _toggleGroup,
                    exercise.ExerciseId == selectedExerciseId, withProgress?.Contains(exercise.ExerciseId) ?? false);
            }
        }

        public void Clear()
        {
            foreach (var item in _items)
            {
                // Unsubscribed before destroying, so a dead tile can no longer raise
                // ExerciseSelected.
                item.ExerciseSelected -= OnExerciseSelected;
                Destroy(item.gameObject);
            }
            _items.Clear();
        }

        private void OnExerciseSelected(ButtonConfig exercise)
        {
            ExerciseSelected?.Invoke(exercise);
        }
    }
}
