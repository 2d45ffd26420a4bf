/*
 * Loads the grades JSON, links each building and lesson back to its parent, and serves it in two
 * ways. LoadConfigFromJson replaces the current programme's grades and its id lookups.
 * GetGradesOfProgramme reads another programme's config from its extracted content folder and
 * caches it by programme id. Reset clears both, so the current grades stay empty until
 * LoadConfigFromJson runs again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Programme.Provider;
using MelvoRio.CantWaitToLearn.RemoteContent;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Grades
{
    /// <summary>
    /// The curriculum of the current programme (loaded by LoadConfigFromJson from the "content"
    /// library), and of any programme on request from its content folder.
    /// </summary>
    public class GradeDataProvider : IGradeDataProvider, IProgrammeResettableProvider
    {
        public const string GradesConfigPath = "gradesconfig.json";

        [Inject] private readonly PersistentContentService contentService;

        /// <summary>
        /// Cache for GetGradesOfProgramme; entries stay until Reset, even if the files on disk
        /// change.
        /// </summary>
        private readonly Dictionary<string, GradesConfig> configsByProgrammeId = new Dictionary<string, GradesConfig>();

        public List<Grade> Grades { get; private set; } = new List<Grade>();
        public Dictionary<string, Lesson> LessonsByLessonId { get; private set; } = new Dictionary<string, Lesson>();
        public Dictionary<string, Building> BuildingsById { get; private set; } = new Dictionary<string, Building>();
        public Grade DemoGrade => Grades.FirstOrDefault(g => g.IsDemoGrade);
        /// <summary>
        /// The first exercise of the first lesson in the demo grade, or null when there is no demo
        /// grade or it has no exercises.
        /// </summary>
        public ButtonConfig DemoExercise => DemoGrade?.Buildings.SelectMany(b => b.Lessons).SelectMany(l => l.Configuration).FirstOrDefault();

        public void LoadConfigFromJson()
        {
            var config = Link(contentService.LoadJson<GradesConfig>("content", GradesConfigPath));
            Grades = config.Grades;
            // Duplicate building ids keep the first building in grade order, so a later duplicate
            // cannot be reached by id.
            BuildingsById = Grades.SelectMany(g => g.Buildings).GroupBy(b => b.BuildingId).ToDictionary(g => g.Key, g => g.First());
            // Lessons come only from the de-duplicated buildings, and a duplicate lesson id
            // likewise keeps the first lesson.
            LessonsByLessonId = BuildingsById.Values.SelectMany(b => b.Lessons).GroupBy(l => l.LessonId).ToDictionary(g => g.Key, g => g.First());
        }

        public GradesConfig GetGradesOfProgramme(Programme.Model.Programme programme)
        {
            if (!configsByProgrammeId.TryGetValue(programme.Id, out var config))
            {
                var path = Path.Combine(RemoteContentService.GetContentExtractedPath(programme), "content", GradesConfigPath);
                // Loads by full path rather than by library; a null result is linked into an empty
                // config, and that empty config is cached.
                config = Link(contentService.LoadJson<GradesConfig>(path));
                configsByProgrammeId[programme.Id] = config;
            }
            return config;
        }

        public Lesson LessonByExerciseId(string exerciseId) =>
            LessonsByLessonId.Values.FirstOrDefault(l => l.Configuration.Any(b => b.ExerciseId == exerciseId));

        public UniTask Reset()
        {
            configsByProgrammeId.Clear();
            Grades = new List<Grade>();
            LessonsByLessonId = new Dictionary<string, Lesson>();
            BuildingsById = new Dictionary<string, Building>();
            return UniTask.CompletedTask;
        }

        private static GradesConfig Link(GradesConfig config)
        {
            config = config ?? new GradesConfig();
            foreach (var grade in config.Grades)
            {
                foreach (var building in grade.Buildings)
                {
                    building.Grade = grade;
                    foreach (var lesson in building.Lessons) lesson.Building = building;
                }
                // Marks the last lesson across the grade's buildings in order, e.g. buildings with
                // lessons [a,b] and [c] mark c.
                var last = grade.Buildings.SelectMany(b => b.Lessons).LastOrDefault();
                if (last != null) last.IsLastLessonOfTheGrade = true;
            }
            return config;
        }
    }
}
