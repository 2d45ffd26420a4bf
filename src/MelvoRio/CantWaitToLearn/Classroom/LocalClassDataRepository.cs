using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.Classroom
{
	/// <summary>
	/// A repository implementation for managing ALVERIX class data locally without relying on a remote server or Google Classroom API.
	/// </summary>
	/// <remarks>
	/// This repository stores class information locally and provides default class configurations.
	/// It is primarily used for testing, offline functionality, or as a fallback when remote repositories are unavailable.
	/// The local repository maintains course data independently and doesn't sync with Google Classroom.
	/// </remarks>
	public class LocalClassDataRepository : IClassDataRepository
	{
		/// <summary>
		/// Cached list of all local course data entries stored in memory.
		/// </summary>
		private List<CourseData> allCourseData;
		
		/// <summary>
		/// Cached list of course data entries for teacher-owned courses.
		/// </summary>
		private List<CourseData> teacherCourses;
		
		/// <summary>
		/// In-memory cache of ALVERIX Class instances for fast local access.
		/// </summary>
		private List<ALVERIXClass> allClasses;

		/// <summary>
		/// Initializes a new ALVERIXClass instance from local course data and starting grade configuration.
		/// </summary>
		/// <param name="course">The course data containing class information.</param>
		/// <param name="startingGrade">The starting grade configuration for specific programmes.</param>
		/// <returns>
		/// A UniTask containing the initialized ALVERIX Class with configured starting grades.
		/// </returns>
		/// <remarks>
		/// This method creates a new local class instance from course data, or updates an existing one
		/// if one with the same ID already exists. It then adds the provided starting grade configuration
		/// to the class's StartingGrades dictionary.
		/// </remarks>
		public async UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade)
		{
			// Try to get existing class first
			var alverixClass = await GetClass(course.Id);
			
			// GetClass reloads the cache on every empty lookup, so a miss here rebuilds allClasses
			// before a new class is created.
			if (alverixClass == null)
			{
				// Create new class if it doesn't exist
				alverixClass = new ALVERIXClass(course.Id, course.Name);
			}

			// Ensure starting grades dictionary is initialized
			alverixClass.StartingGrades ??= new Dictionary<string, int>();

			// Apply the starting grade configuration
			alverixClass.StartingGrades[startingGrade.ProgrammeId] = startingGrade.StartingGrade;

			// The created class is not added to allClasses, so a later GetClass with the same ID
			// will not return it.
			return alverixClass;
		}

		/// <summary>
		/// Initializes a ALVERIX Class from course data with both starting grade and student placement configurations.
		/// </summary>
		/// <param name="course">The course data containing class information.</param>
		/// <param name="startingGrade">The starting grade configuration for specific programmes.</param>
		/// <param name="studentPlacements">The student placement configuration by programme and grade.</param>
		/// <returns>This method is not implemented and will always throw a <see cref="NotImplementedException"/>.</returns>
		public UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade, ProgrammeStudentPlacement studentPlacements)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Refreshes all cached local course data and class information.
		/// </summary>
		/// <returns>A <see cref="UniTask"/> that completes when the data refresh is finished.</returns>
		/// <remarks>
		/// This method is marked as obsolete and delegates to <see cref="RefreshClasses"/>.
		/// It's maintained for backwards compatibility but should not be used directly.
		/// </remarks>
		[Obsolete("This method is for backwards compatibility, but normally you don't want to invalidate cache from the outside.")]
		public async UniTask RefreshAllClasses()
		{
			// forward it to the new public method
			await RefreshClasses();
		}

		/// <summary>
		/// Retrieves all cached ALVERIX class instances, refreshing from local storage if the cache is empty.
		/// </summary>
		/// <returns>A <see cref="UniTask{List}"/> containing all local <see cref="ALVERIXClass"/> instances.</returns>
		public async UniTask<List<ALVERIXClass>> GetAllClasses()
		{
			// An empty list counts the same as an unloaded cache, so an empty result always
			// triggers another refresh.
			if (allClasses == null || allClasses.Count == 0)
			{
				await RefreshClasses();
			}
			// RefreshClasses always rebuilds from the single default course, so after a refresh
			// this list holds exactly one class.
			return allClasses;
		}

		/// <summary>
		/// Retrieves all cached local course data, refreshing from local storage if the cache is empty.
		/// </summary>
		/// <returns>A <see cref="UniTask{List}"/> containing all local <see cref="CourseData"/> entries.</returns>
		public async UniTask<List<CourseData>> GetAllCourseData()
		{
			if (allCourseData == null || allCourseData.Count == 0)
			{
				// RefreshCourseData fills both course caches at once, so the teacher list is
				// rebuilt here too.
				await RefreshCourseData();
			}
			return allCourseData;
		}

		/// <summary>
		/// Retrieves cached local course data for teacher-owned courses, refreshing from local storage if the cache is empty.
		/// </summary>
		/// <returns>A <see cref="UniTask{List}"/> containing all local <see cref="CourseData"/> entries for courses owned by the teacher.</returns>
		public async UniTask<List<CourseData>> GetTeacherCourseData()
		{
			// Checked separately from allCourseData although both point at the same list after a
			// refresh.
			if (teacherCourses == null || teacherCourses.Count == 0)
			{
				await RefreshCourseData();
			}
			return teacherCourses;
		}

		/// <summary>
		/// Retrieves specific course data by course ID from the local cache.
		/// </summary>
		/// <param name="id">The unique identifier of the course to retrieve.</param>
		/// <returns>A <see cref="UniTask{CourseData}"/> containing the course data if found; otherwise null.</returns>
		public async UniTask<CourseData> GetCourseData(string id)
		{
			if (allCourseData == null || allCourseData.Count == 0)
			{
				await RefreshCourseData();
			}
			// Returns null when no course has the given ID; with the default data only "1234"
			// matches.
			return allCourseData.Find(c => c.Id == id);
		}

		/// <summary>
		/// Retrieves a specific ALVERIX class by its unique identifier from local storage.
		/// </summary>
		/// <param name="id">The unique identifier of the ALVERIX class to retrieve.</param>
		/// <returns>A <see cref="UniTask{ALVERIXClass}"/> containing the <see cref="ALVERIXClass"/> if found; otherwise null.</returns>
		public async UniTask<ALVERIXClass> GetClass(string id)
		{
			if (allClasses == null || allClasses.Count == 0)
			{
				await RefreshClasses();
			}
			// Returns null when no class has the given ID, including IDs created by
			// InitializeALVERIXClassFromCourse.
			return allClasses.Find(c => c.Id == id);
		}

		/// <summary>
		/// Provides a default class configuration for local usage, bypassing server retrieval entirely.
		/// </summary>
		/// <param name="courseId">The course identifier (ignored in local implementation).</param>
		/// <returns>
		/// A <see cref="UniTask{ClassConfig}"/> containing a default class configuration with empty starting grades.
		/// </returns>
		public async UniTask<ClassConfig> GetClassConfig(string courseId)
		{
			// Return a default class config
			return new ClassConfig()
			{
				StartingGrades = new List<ProgrammeStartingGrade>()
			};
		}

		/// <summary>
		/// Rebuilds the local cache of ALVERIX class objects from cached course data.
		/// </summary>
		/// <returns>A <see cref="UniTask"/> that completes when all local classes are refreshed.</returns>
		/// <remarks>
		/// This method first refreshes course data, then creates ALVERIXClass instances for each course
		/// based on locally stored configurations. Only courses with valid local configuration data
		/// will be included in the final class list.
		/// </remarks>
		public async UniTask RefreshClasses()
		{
			// Refresh the course data first
			await RefreshCourseData();

			// Refresh classes based on course data
			allClasses = new List<ALVERIXClass>();
			// Each course is paired with a config from GetClassConfig; here that config is never
			// null, so every course yields a class.
			foreach (var course in allCourseData)
			{
				var classConfig = await GetClassConfig(course.Id);
				if (classConfig != null)
				{
					var alverixClass = new ALVERIXClass(course.Id, course.Name);

					// Ensure starting grades exist
					alverixClass.StartingGrades = new Dictionary<string, int>();
					// Later entries with the same ProgrammeId overwrite earlier ones; the local
					// config holds none, so the dictionary stays empty.
					foreach (var programmeConfig in classConfig.StartingGrades)
					{
						alverixClass.StartingGrades[programmeConfig.ProgrammeId] = programmeConfig.StartingGrade;
					}

					allClasses.Add(alverixClass);
				}
			}
		}

		/// <summary>
		/// Refreshes all local course data and repopulates the caches of both course and teacher course lists.
		/// </summary>
		/// <returns>A <see cref="UniTask"/> that completes when all local course data is refreshed.</returns>
		/// <remarks>
		/// This method creates a default course data entry and assigns it to both the main course data
		/// cache and the teacher courses cache.
		/// </remarks>
		public async UniTask RefreshCourseData()
		{
			// One fixed course with ID "1234" replaces any previous cache contents on every
			// refresh.
			allCourseData = new List<CourseData> { new CourseData("1234", "Default Class", "Defalt Class") };
			// Both fields share one list instance, so changing one cache changes the other.
			teacherCourses = allCourseData;
		}

		/// <summary>
		/// Retrieves a list of student data associated with a specific class (locally simulated).
		/// </summary>
		/// <param name="id">The unique identifier of the class.</param>
		/// <returns>
		/// A <see cref="UniTask{List}"/> containing an empty list of <see cref="StudentData"/> for the specified class.
		/// </returns>
		/// <remarks>
		/// This is a placeholder implementation that returns an empty list since local storage
		/// doesn't maintain student rosters in this simplified local repository implementation.
		/// </remarks>
		public async UniTask<List<StudentData>> GetStudentsDataByClass(string id)
		{
			// A new empty list each call, so callers may change it without affecting later
			// results.
			return new List<StudentData>();
		}

		public UniTask<ALVERIXClass> CreateOrUpdateStudentPlacement(CourseData course, string programmeId,
			IEnumerable<PlacementData> studentPlacementsToCreateOrUpdate)
		{
			throw new System.NotImplementedException();
		}
	}
}
