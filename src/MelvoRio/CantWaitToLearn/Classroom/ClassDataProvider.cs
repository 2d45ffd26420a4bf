using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.GoogleClassroom.Controller;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    /// <summary>
    /// Facade over the repository picked by Initialize. Apart from GetClassData, every call that
    /// reaches the repository needs Initialize to have run first.
    /// </summary>
    public class ClassDataProvider
    {
        /// <summary>
        /// The container is used to resolve the repository once the game context is known.
        /// </summary>
        [Inject] private readonly DiContainer container;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly ProgressProvider progressProvider;
        [Inject] private readonly IUserService userService;

        private IClassDataRepository classDataRepository;

        public ALVERIXClass CurrentClass { get; private set; }

        /// <summary>
        /// Only the current class is cleared; the repository and its caches remain.
        /// </summary>
        public void Reset()
        {
            this.CurrentClass = null;
        }

        /// <summary>
        /// Set the current ALVERIXClass for the user that is currently logged in
        /// This can be called before a user is logged in, in which case an error is logged
        /// </summary>
        public async UniTask SetCurrentUsersCurrentClass(ALVERIXClass currentClass)
        {
            // With no profile, the error is logged and the current class stays as it was.
            if (userService.Profile != null)
            {
                await SetCurrentClass(userService.Profile.PlayerGuid.Value, currentClass);
            }
            else
            {
                Debug.LogError($"[{this.GetType().Name}] No user logged in! Can't set the class for current user");
            }
        }

        /// <summary>
        /// Set the current ALVERIX Class and initialize progress from the starting grades 
        /// If there is no profile for that progress for that user, it will create one and will be ascertained a certain grade
        /// </summary>
        public async UniTask SetCurrentClass(Guid playerGuid, ALVERIXClass currentClass)
        {
            // The current class is assigned before any progress work, so it stays set even if a
            // later step throws.
            CurrentClass = currentClass;
            await progressProvider.Initialize();
            // A starting grade is applied only to a player with no progress yet in that programme.
            // With a starting grade of 3, a new player gets 3, while a player who already has
            // progress keeps their grade.
            foreach(var kvp in currentClass.StartingGrades)
            {
                var programme = programmeLibrary.Programmes.Find(p => p.Id == kvp.Key);
                var programmeProgress = await progressProvider.GetProgressForProgramme(programme);
                var hasProgressForUser = await programmeProgress.HasProgressForUser(playerGuid);
                if (!hasProgressForUser)
                {
                    // The progress record is created first; the grade is then written onto it.
                    await programmeProgress.EnsureProgressForUser(playerGuid);
                    await programmeProgress.SetUserGrade(playerGuid, kvp.Value);
                }               
            }            
        }

        public async UniTask<List<CourseData>> GetClassData()
        {
            if(classDataRepository == null)
            {
                // Returns null rather than an empty list when Initialize has not run.
                return null;
            }

            return await classDataRepository.GetAllCourseData();
        }

        public void Initialize(GameContextMode gameContext)
        {
            // Remote uses the online classroom repository; every other mode uses local storage.
            switch(gameContext)
            {
                case GameContextMode.Remote:
                    this.classDataRepository = container.Resolve<GCClassDataRepository>();
                    break;

                default:
                    this.classDataRepository = container.Resolve<LocalClassDataRepository>();
                    break;
            }
        }

        /// <summary>
        /// Get the data of all the classes for the logged user.
        /// </summary>
        public async UniTask<List<CourseData>> GetAllCourseData()
        {
            return await classDataRepository.GetAllCourseData();
        }

        /// <summary>
        /// Get the data of the classes the logged user teaches.
        /// </summary>
        public async UniTask<List<CourseData>> GetAllTeacherCourseData()
        {
            return await classDataRepository.GetTeacherCourseData();
        }

        public async UniTask<List<StudentData>> GetStudentsDataByClass(string classId)
        {
            return await classDataRepository.GetStudentsDataByClass(classId);
        }

        public async UniTask RefreshAllClasses()
        {
            await classDataRepository.RefreshAllClasses();
        }

        /// <summary>
        /// Get all contents from GC, destructuring their ids and starting grades
        /// Every content has a unique id from GC. Every unique id corresponds to a programme
        /// Every programme correspond to a unique programme, therefore every content is related to a sigle programme.
        /// Every CourseData is weakly associated to at most a ALVERIXClass.
        /// </summary>
        public async UniTask<List<ALVERIXClass>> GetAllClasses()
        {
            return await classDataRepository.GetAllClasses();
        }


        /// <summary>
        /// gets a course data from id provided
        /// </summary>
        public async UniTask<CourseData> GetCourseData(string id)
        {
            return await classDataRepository.GetCourseData(id);
        }

        /// <summary>
        /// Gets a class from the list of classes by ID
        /// </summary>
        public async UniTask<ALVERIXClass> GetClass(string id)
        {
            return await classDataRepository.GetClass(id);
        }


        /// <summary>
        /// Takes the current course data and sets it as a new ALVERIXClass, where it is possible to add and remove starting grades and other properties.
        /// </summary>
        public async UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade)
        {
            return await classDataRepository.InitializeALVERIXClassFromCourse(course, startingGrade);
        }

        /// <summary>
        /// Takes the current course data and sets it as a new ALVERIXClass, where it is possible to add and remove starting grades and other properties.
        /// </summary>
        public async UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade, ProgrammeStudentPlacement studentPlacements)
        {
            return await classDataRepository.InitializeALVERIXClassFromCourse(course, startingGrade, studentPlacements);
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
            return await classDataRepository.CreateOrUpdateStudentPlacement(course, programmeId, studentPlacementsToCreateOrUpdate);
        }

        /// <summary>
        /// Get student placement data from current class based on programme
        /// </summary>
        public async UniTask<IEnumerable<PlacementData>> GetPlacementData(ALVERIXClass alverixClass, Programme.Model.Programme programme)
        {
            // StudentPlacements must not be null. An empty list is returned when the class has no
            // placements or none for this programme.
            if (!alverixClass.StudentPlacements.Any())
            {
                return await UniTask.FromResult(new List<PlacementData>());
            }

            var programmeStudentPlacement = alverixClass.StudentPlacements.FirstOrDefault(placements => placements.ProgrammeId == programme.Id);
            if (programmeStudentPlacement == null)
            {
                return await UniTask.FromResult(new List<PlacementData>());
            }
            // This is the stored list itself, not a copy, so changes made by callers reach the
            // class.
            return await UniTask.FromResult(programmeStudentPlacement.PlacementDatas);
        }

        /// <summary>
        /// Get student placement data from current class based on programme and for a certain user profile
        /// </summary>
        public async UniTask<IEnumerable<PlacementData>> GetPlacementDataForUser(ALVERIXClass alverixClass, Programme.Model.Programme programme, string classroomUserProfileId)
        {
            var itemData = await GetPlacementData(alverixClass, programme);
            // Where is deferred, so the filter runs at enumeration time on the list as it is then.
            // A player with several entries gets all of them.
            return itemData.Where(placementData => placementData.PlayerId == classroomUserProfileId);
        }
    }
}
