/*
 * Serves course, class and student data from googleDataService and keeps the results in instance
 * fields. Initialize, which Zenject calls because the class is IInitializable, creates the two
 * fetchers that course fetching depends on. An ALVERIXClass is built for each course that has a
 * saved ClassConfig: its starting grades are copied into a dictionary and its placement list is
 * shared with the config. The InitializeALVERIXClassFromCourse overloads and
 * CreateOrUpdateStudentPlacement read the config again, add to it, save it with SaveCourseConfig
 * and update the cached class in place.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.Authentication;


namespace MelvoRio.CantWaitToLearn.Classroom
{
    public class GCClassDataRepository : IClassDataRepository, IInitializable
    {
        [Inject] private readonly GoogleDataService googleDataService;

        /// <summary>
        /// Null until first fetched. For the getters below, an empty list also counts as not
        /// cached, so each call fetches again until a non-empty result arrives.
        /// </summary>
        private List<CourseData> allCourseData;
        private List<CourseData> teacherCourses;
        private List<ALVERIXClass> allClasses;

        /// <summary>
        /// Student lists keyed by class id. An empty roster is stored too, and no shown path clears
        /// an entry.
        /// </summary>
        private Dictionary<string, List<StudentData>> listStudentsPerClass = new Dictionary<string, List<StudentData>>();

        private TeacherCoursesFetcher teacherCoursesFetcher;

        private CoursesFetcher coursesFetcher;

        /// <summary>
        /// Must run before any course fetch, since both fetchers are null until here.
        /// </summary>
        public void Initialize()
        {            
            this.teacherCoursesFetcher = new TeacherCoursesFetcher(googleDataService);
            this.coursesFetcher = new CoursesFetcher(googleDataService);
        }

        public async UniTask<List<CourseData>> GetAllCourseData()
        {
            if (this.allCourseData == null || this.allCourseData.Count == 0)
            {
                var courses = await this.coursesFetcher.Perform();
                this.allCourseData = courses;
            }

            return this.allCourseData;
        }

        public async UniTask<List<CourseData>> GetTeacherCourseData()
        {
            if (this.teacherCourses == null || this.teacherCourses.Count == 0)
            {
                var courses = await this.teacherCoursesFetcher.Perform();
                this.teacherCourses = courses;
            }

            return this.teacherCourses;
        }

        [System.Obsolete("This method is for backwards compatibility, but normally you don't want to invalidate cache from the outside.")]
        public async UniTask RefreshAllClasses()
        {
            // Always rebuilds the class list, but FetchClasses reuses allCourseData when it is
            // non-empty, so the course list itself is not refetched.
            this.allClasses = await this.FetchClasses();
        }

        public async UniTask<List<ALVERIXClass>> GetAllClasses()
        {
            if (this.allClasses == null || this.allClasses.Count == 0)
            {
                this.allClasses = await this.FetchClasses();
            }

            return this.allClasses;
        }

        public async UniTask<ALVERIXClass> GetClass(string id)
        {
            // Returns null when no class has that id, for example a course with no saved config.
            return (await this.GetAllClasses()).Find(c => c.Id == id);
        }

        /// <summary>
        /// Builds classes from the cached course list, fetching it first when it is null or empty.
        /// </summary>
        private async UniTask<List<ALVERIXClass>> FetchClasses()
        {
            if (this.allCourseData == null || this.allCourseData.Count == 0)
            {
                this.allCourseData = await this.coursesFetcher.Perform();
            }

            var classes = new List<ALVERIXClass>();
            // One config request per course, each awaited in turn. Courses without a saved config
            // are skipped and get no ALVERIXClass.
            foreach (var course in this.allCourseData)
            {
                var classConfig = await this.googleDataService.GetClassConfig(course.Id);

                if (classConfig != null)
                {
                    // The second argument here is the course Name; the
                    // InitializeALVERIXClassFromCourse overloads pass Description when they create
                    // a class.
                    var classes_starting_grade = new ALVERIXClass(course.Id, course.Name);
                    classes_starting_grade.StartingGrades = new Dictionary<string, int>();
                    foreach (var startingGrade in classConfig.StartingGrades)
                    {
                        // Duplicate programme ids resolve to the last entry: [("maths", 2),
                        // ("maths", 4)] yields maths = 4.
                        classes_starting_grade.StartingGrades[startingGrade.ProgrammeId] = startingGrade.StartingGrade;
                    }

                    // Assigns the same list object, so changes made through the class also show in
                    // this config instance.
                    classes_starting_grade.StudentPlacements = classConfig.StudentPlacements;

                    classes.Add(classes_starting_grade);
                }
            }

            return classes;
        }

        public async UniTask<CourseData> GetCourseData(string id)
        {
            if (this.allCourseData == null || this.allCourseData.Count == 0)
            {
                this.allCourseData = await this.coursesFetcher.Perform();
            }

            return this.allCourseData.Find(c => c.Id == id);
        }

        public async UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade)
        {
            // Only a null list triggers a fetch here; an empty cached list is reused.
            if (this.allClasses == null) this.allClasses = await this.FetchClasses();

            var currentClass = await GetClass(course.Id);
            // The config is read fresh from the service, not from the cached class.
            var config = await this.googleDataService.GetClassConfig(course.Id);
            if (config == null)
            {
                // A new config holds just this starting grade, and its StudentPlacements keeps its
                // default empty list.
                config = new ClassConfig()
                {
                    StartingGrades = new List<ProgrammeStartingGrade>() { startingGrade }
                };
                await googleDataService.SaveCourseConfig(course.Id, config);
            }
            else if (config.StartingGrades == null || config.StartingGrades.Exists(g => g.ProgrammeId == startingGrade.ProgrammeId) == false)
            {
                config.StartingGrades ??= new List<ProgrammeStartingGrade>();
                config.StartingGrades.Add(startingGrade);

                await this.googleDataService.SaveCourseConfig(course.Id, config);
            }

            if (currentClass == null)
            {
                currentClass = new ALVERIXClass(course.Id, course.Description);
            }
            // Rebuilt from the config on each call, so the class mirrors the saved grades,
            // including any added above.
            currentClass.StartingGrades = new Dictionary<string, int>();
            foreach (var sg in config.StartingGrades)
            {
                currentClass.StartingGrades[sg.ProgrammeId] = sg.StartingGrade;
            }
            currentClass.StudentPlacements = config.StudentPlacements;

            // A class found by GetClass is already in the list; a newly created one is appended so
            // later GetClass calls find it.
            if (!this.allClasses.Contains(currentClass))
            {
                this.allClasses.Add(currentClass);
            }

            return currentClass;
        }

        /// <summary>
        /// Behaves like the overload above, but also adds a placement entry for the programme when
        /// none exists. With an existing config it saves on every call, even when neither list
        /// changed.
        /// </summary>
        public async UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade, ProgrammeStudentPlacement studentPlacements)
        {
            if (this.allClasses == null) this.allClasses = await this.FetchClasses();

            var currentClass = await GetClass(course.Id);
            var config = await this.googleDataService.GetClassConfig(course.Id);
            if (config == null)
            {
                config = new ClassConfig()
                {
                    StartingGrades = new List<ProgrammeStartingGrade>() { startingGrade },
                    StudentPlacements = new List<ProgrammeStudentPlacement>() { studentPlacements }
                };
                await googleDataService.SaveCourseConfig(course.Id, config);
            }
            else
            {
                if (config.StartingGrades == null || config.StartingGrades.Exists(g => g.ProgrammeId == startingGrade.ProgrammeId) == false)
                {
                    config.StartingGrades ??= new List<ProgrammeStartingGrade>();
                    config.StartingGrades.Add(startingGrade);
                }

                // An existing placement entry for the same programme is left as is; the passed one
                // is ignored.
                if (config.StudentPlacements == null || config.StudentPlacements.Exists(x => x.ProgrammeId == studentPlacements.ProgrammeId) == false)
                {
                    config.StudentPlacements ??= new List<ProgrammeStudentPlacement>();
                    config.StudentPlacements.Add(studentPlacements);
                }

                await this.googleDataService.SaveCourseConfig(course.Id, config);
            }

            if (currentClass == null)
            {
                currentClass = new ALVERIXClass(course.Id, course.Description);
            }
            currentClass.StartingGrades = new Dictionary<string, int>();
            foreach (var sg in config.StartingGrades)
            {
                currentClass.StartingGrades[sg.ProgrammeId] = sg.StartingGrade;
            }
            currentClass.StudentPlacements = config.StudentPlacements;

            if (!this.allClasses.Contains(currentClass))
            {
                this.allClasses.Add(currentClass);
            }

            return currentClass;
        }

        /// <summary>
        /// Create or update the student placements for a programme
        /// </summary>
        /// <param name="course">id of the class of which we want to create or update the student placements</param>
        /// <param name="programmeId">Id of the programme the student will be placed in</param>
        /// <param name="studentPlacementsToCreateOrUpdate">List of placements to add for the student for a certain programme</param>
        /// <returns>UniTask object to wait for asynchronous execution</returns>
        public async UniTask<ALVERIXClass> CreateOrUpdateStudentPlacement(CourseData course, string programmeId, IEnumerable<PlacementData> studentPlacementsToCreateOrUpdate)
        {
            if (allClasses == null)
            {
                allClasses = await FetchClasses();
            }

            // Expects the class and its saved config to already exist.
            var alverixClass = await GetClass(course.Id);
            // Dereferences the class directly, so a course with no ALVERIXClass fails here.
            alverixClass.StudentPlacements ??= new List<ProgrammeStudentPlacement>();

            var config = await googleDataService.GetClassConfig(course.Id);
            // The programme entry is looked up in the cached class, not in the freshly read
            // config.
            var existingStudentPlacements =
                    alverixClass.StudentPlacements.FirstOrDefault(studentPlacement => studentPlacement.ProgrammeId == programmeId);

            if (existingStudentPlacements == null)
            {
                existingStudentPlacements = new ProgrammeStudentPlacement
                {
                    ProgrammeId = programmeId,
                    PlacementDatas = new List<PlacementData>()
                };
                alverixClass.StudentPlacements.Add(existingStudentPlacements);
            }

            foreach (var studentPlacementToCreateOrUpdate in studentPlacementsToCreateOrUpdate)
            {
                // Matched by PlayerId. Example: the entry has player "a" and the input has "a" and
                // "b"; "a" gets a new Guid and location, and "b" is appended. If the input names
                // the same player twice, the second item updates the record the first one
                // appended.
                var existingPlacementDataForStudent = existingStudentPlacements.PlacementDatas.FirstOrDefault(placementData =>
                            placementData.PlayerId == studentPlacementToCreateOrUpdate.PlayerId);
                if(existingPlacementDataForStudent == null)
                {
                    var newPlacementData = new PlacementData
                    {
                        PlacementGuid = System.Guid.NewGuid(),
                        PlayerId = studentPlacementToCreateOrUpdate.PlayerId,
                        PlacedAt = studentPlacementToCreateOrUpdate.PlacedAt
                    };

                    existingStudentPlacements.PlacementDatas.Add(newPlacementData);
                }
                else
                {
                    existingPlacementDataForStudent.PlacementGuid = System.Guid.NewGuid();
                    existingPlacementDataForStudent.PlacedAt = studentPlacementToCreateOrUpdate.PlacedAt;
                }
            }

            // The whole placement list from the class replaces the config's list; every other
            // config field is saved as just read.
            config.StudentPlacements = alverixClass.StudentPlacements;
            await googleDataService.SaveCourseConfig(course.Id, config);

            return alverixClass;
        }

        /// <summary>
        /// Served from the per-class cache once a class has been fetched.
        /// </summary>
        public async UniTask<List<StudentData>> GetStudentsDataByClass(string id)
        {
            if (listStudentsPerClass.ContainsKey(id))
                return listStudentsPerClass[id];

            var studentsData = new List<StudentData>();
            foreach (var student in await googleDataService.GetClassroomStudents(id))
            {
                // Maps each roster profile to id, full name and email.
                studentsData.Add(new StudentData(student.Profile.Id, student.Profile.Name.FullName, student.Profile.EmailAddress));
            }

            listStudentsPerClass[id] = studentsData;
            return studentsData;
        }
    }
}
