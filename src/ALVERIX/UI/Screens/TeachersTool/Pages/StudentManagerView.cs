/*
 * Shows and edits the students of the class picked in the page's class header. Show subscribes to
 * the header and button events and loads the repository's classes into the header. Each class
 * change clears the rows and rebuilds them from the repository's class-user links, keeping only
 * users with the Student role. To add students, the selection list offers invited students who are
 * not yet in the class; the chosen ids are posted as class users, their invites are deleted, the
 * data is refetched and new rows are appended. Delete and choose modes change the row state and
 * hide a shared set of controls, and Hide unsubscribes everything Show subscribed.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.StudentManager;
using Cysharp.Threading.Tasks;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace ALVERIX.UI.Screens.TeachersTool.Pages
{
	public class StudentManagerView : TeachersToolPage
	{
		/// <summary>
		/// Live list of the instantiated rows. Rows are added only through AddStudentToClassList
		/// and removed through Remove or RemoveAll, so each row's DeleteClicked handler is attached
		/// once and detached before the row is destroyed.
		/// </summary>
		public List<StudentManagerListItem> Items { get; } = new();
		/// <summary>
		/// Evaluates to null when the page's header is not a ClassHeader. Show and the event
		/// handlers use it without a check, so this page depends on having a ClassHeader.
		/// </summary>
		private Header.ClassHeader ClassHeader => Header as Header.ClassHeader;

		[SerializeField] private GameObject _itemsContainer;
		[SerializeField] private StudentManagerListItem _listItemPrefab;
		[SerializeField] private SelectStudentsToClassList _selectStudentsToClassList;
		[SerializeField] private Button _addStudentsToClassButton;
		[SerializeField] private Button _closeInvitesListButton;
		[SerializeField] private ListViewSearch _search;
		[SerializeField] private GameObject _noStudentsInClassView;
		[SerializeField] private Button _addFirstStudentsButton;
		public Button AddFirstStudentsButton => _addFirstStudentsButton;
		public SelectStudentsToClassList SelectStudentsToClassList => _selectStudentsToClassList;
		/// <summary>
		/// Reads and sets the active state of the empty-class placeholder object; nothing in this
		/// class changes it.
		/// </summary>
		public bool IsNoStudentsViewVisible
		{
			get => _noStudentsInClassView.activeSelf;
			set => _noStudentsInClassView.SetActive(value);
		}
		
		[Header("Delete Fields")]
		[SerializeField] private Button _deleteStudentsFromClassButton;
		[SerializeField] private Button _cancelDeleteMode;
		/// <summary>
		/// Delete mode and choose mode both hide and restore this same list of objects.
		/// </summary>
		[SerializeField] private List<GameObject> _uiToHideInDeleteMode;
		[SerializeField] private GameObject _deleteConfirmation;
		[SerializeField] private Button _deleteConfirmButton;

		[Header("Add Fields")] 
		[Header("Choose Fields")]
		[SerializeField] private Button _chooseKidsButton;
		[SerializeField] private GameObject _chooseModeButtons;
		[SerializeField] private Button _chooseAll;
		[SerializeField] private Button _afterChoose;
		
		[Inject] private readonly ITeachersToolDataRepository dataRepository;
		[Inject] private readonly IUserDataProvider userDataProvider;

		/// <summary>
		/// Set when a row's delete button is clicked, read on confirmation, and cleared after
		/// confirming or cancelling delete mode.
		/// </summary>
		private string _studentIdToDelete;

		public void AddStudentToClassList(ProfileDTO studentProfile)
		{
			// Scans the rows by uuid, so a profile already listed only logs a warning. This lets
			// AddStudentsToActiveGroup add refreshed profiles without creating duplicate rows.
			if (Items.Any(item => item.StudentId == studentProfile.uuid))
			{
				Debug.LogWarning("Trying to add already existing student. Skipping.");
			}
			else
			{
				var item = Instantiate(_listItemPrefab, _itemsContainer.transform);
				
				item.Init(studentProfile.uuid, studentProfile.name);
				item.DeleteClicked += OnDeleteStudentPressed;
				Items.Add(item);
			}
		}

		/// <summary>
		/// Also clears the selection list, so changing class drops any pending choices from the
		/// invite list.
		/// </summary>
		public void RemoveAll()
		{
			foreach (var item in Items)
			{
				item.DeleteClicked -= OnDeleteStudentPressed;
				Destroy(item.gameObject);
			}
			
			Items.Clear();
			_selectStudentsToClassList.ClearAll();
		}

		public override async UniTask Show()
		{
			await base.Show();

			// Subscribing before SetClasses means any ClassChanged event raised while the classes
			// load already reaches OnClassChanged.
			SubscribeEvents();
			ClassHeader.SetClasses(dataRepository.Data.Classes);
			
			bool classSelected = ClassHeader.ActiveClass != null;
			// The delete and add buttons are enabled only when a class is active, because their
			// handlers read ActiveClass.ClassId.
			_deleteStudentsFromClassButton.interactable = classSelected;
			_addStudentsToClassButton.interactable = classSelected;
		}

		public override UniTask Hide()
		{
			UnsubscribeEvents();
			return base.Hide();
		}

		protected override void SubscribeEvents()
		{
			ClassHeader.ClassChanged += OnClassChanged;
			_addStudentsToClassButton.onClick.AddListener(OnAddStudentsToClassButtonClicked);
			_addFirstStudentsButton.onClick.AddListener(OnAddStudentsToClassButtonClicked);
			_deleteStudentsFromClassButton.onClick.AddListener(OnDeleteStudentsFromClassPressed);
			_cancelDeleteMode.onClick.AddListener(CancelDeleteMode);
			_deleteConfirmButton.onClick.AddListener(OnConfirmDeletionPressed);
			_chooseKidsButton.onClick.AddListener(SetChooseMode);
			_chooseAll.onClick.AddListener(OnChooseAllPressed);
			_afterChoose.onClick.AddListener(CancelChooseMode);
			_closeInvitesListButton.onClick.AddListener(OnCloseInvitesListPressed);
			_selectStudentsToClassList.StudentsSelected += AddStudentsToActiveGroup;
		}

		protected override void UnsubscribeEvents()
		{
			ClassHeader.ClassChanged -= OnClassChanged;
			_addStudentsToClassButton.onClick.RemoveListener(OnAddStudentsToClassButtonClicked);
			_addFirstStudentsButton.onClick.RemoveListener(OnAddStudentsToClassButtonClicked);
			_deleteStudentsFromClassButton.onClick.RemoveListener(OnDeleteStudentsFromClassPressed);
			_cancelDeleteMode.onClick.RemoveListener(CancelDeleteMode);
			_deleteConfirmButton.onClick.RemoveListener(OnConfirmDeletionPressed);
			_chooseKidsButton.onClick.RemoveListener(SetChooseMode);
			_chooseAll.onClick.RemoveListener(OnChooseAllPressed);
			_afterChoose.onClick.RemoveListener(CancelChooseMode);
			_closeInvitesListButton.onClick.RemoveListener(OnCloseInvitesListPressed);
			_selectStudentsToClassList.StudentsSelected -= AddStudentsToActiveGroup;
		}

		/// <summary>
		/// First builds a set of the ids of every Student user, then the class's member ids limited
		/// to that set, and joins those ids to profiles. Ids without a profile drop out, and a
		/// class member whose role is not Student gets no row.
		/// </summary>
		private void AddStudentsToClassList(string classId)
		{
			var allStudentIds = dataRepository.Data.Users
				.Where(user => user.role == "Student")
				.Select(user => user.uuid)
				.ToHashSet();

			var addedStudents = dataRepository.Data.ClassesAndUsers
				.Where(cu => cu.classUuid == classId && allStudentIds.Contains(cu.userUuid))
				.Select(cu => cu.userUuid)
				.ToHashSet()
				.Join(
					dataRepository.Data.Profiles,
					userId => userId,
					profile => profile.uuid,
					(userId, profile) => profile);

			foreach (var profile in addedStudents)
			{
				AddStudentToClassList(profile);
			}

			// The search is optional; when present, it is re-initialised after each rebuild so it
			// filters the current rows.
			if (_search != null)
			{
				_search.Init(Items);
			}
		}

		private void Remove(StudentManagerListItem item)
		{
			item.DeleteClicked -= OnDeleteStudentPressed;
			Destroy(item.gameObject);
			Items.Remove(item);
		}

		/// <summary>
		/// The order matters: clear the old rows and selections, reset the selection list with the
		/// class name, then rebuild the rows for the new class id.
		/// </summary>
		private void OnClassChanged(ClassDTO classInfo)
		{
			Debug.Log($"[TT] [StudentManager] Class changed. ClassId: {classInfo.ClassId}");
			RemoveAll();
			_selectStudentsToClassList.Init(classInfo.Name);
			AddStudentsToClassList(classInfo.ClassId);
		}

		private void OnDeleteStudentsFromClassPressed()
		{
			foreach (var item in Items)
			{
				item.SetDeleteMode(true);
			}
			
			_cancelDeleteMode.gameObject.SetActive(true);

			foreach (var uiGo in _uiToHideInDeleteMode)
			{
				uiGo.SetActive(false);
			}
		}

		private void CancelDeleteMode()
		{
			foreach (var item in Items)
			{
				item.SetDeleteMode(false);
			}
			
			_cancelDeleteMode.gameObject.SetActive(false);
			
			foreach (var uiGo in _uiToHideInDeleteMode)
			{
				uiGo.SetActive(true);
			}

			_studentIdToDelete = null;
		}

		/// <summary>
		/// Only stores the id and opens the confirmation; nothing is removed until the deletion is
		/// confirmed.
		/// </summary>
		private void OnDeleteStudentPressed(string studentId)
		{
			_deleteConfirmation.SetActive(true);
			_studentIdToDelete = studentId;
		}

		private void OnConfirmDeletionPressed()
		{
			_deleteConfirmation.SetActive(false);

			// Asks the repository to remove the class link first, then finds the row by the stored
			// id and destroys it.
			dataRepository.DeleteUserFromClass(ClassHeader.ActiveClass.ClassId, _studentIdToDelete);
			var itemToDelete = Items.Find(s => s.StudentId == _studentIdToDelete);
			Remove(itemToDelete);
			_studentIdToDelete = null;
		}

		/// <summary>
		/// Offers the students who have invites from this teacher, minus the students already
		/// linked to the active class. For example, with invites for A and B where B is already in
		/// the class, only A's profile is added to the selection list.
		/// </summary>
		private void OnAddStudentsToClassButtonClicked()
		{
			var teacherId = dataRepository.TeacherId;
			var classId = ClassHeader.ActiveClass.ClassId;

			// This gets the students that have invites from this teacher.
			var studentInvites = dataRepository.Data.TeacherInvites
				.Where(invite => invite.teacherUuid == teacherId)
				.Select(inv => inv.studentUuid);
			
			var invitedStudents = dataRepository.Data.Profiles
				.Where(profile => studentInvites.Contains(profile.uuid));

			// Exclude students that are already in this class
			var alreadyAddedStudents = dataRepository.Data.ClassesAndUsers
				.Where(cau => cau.classUuid == classId)
				.Select(cau => cau.userUuid);
			
			// Both filters are deferred queries that are evaluated again for each profile.
			var studentsToAdd = invitedStudents
				.Where(inv => !alreadyAddedStudents.Any(cu => inv.uuid == cu));
			
			_selectStudentsToClassList.AddRange(studentsToAdd);
			_selectStudentsToClassList.Show();
		}

		private void OnCloseInvitesListPressed()
		{
			_selectStudentsToClassList.ClearAll();
			_selectStudentsToClassList.Hide();
		}

		/// <summary>
		/// Runs when the selection list reports its chosen ids. Each new link gets a fresh Guid
		/// string as its uuid and reads the active class id when the sequence is enumerated. The
		/// invites are deleted one at a time, in order, before a full refetch.
		/// </summary>
		private async void AddStudentsToActiveGroup(IEnumerable<string> studentIds)
		{
			var classUsersToPost = studentIds.Select(id => new ClassUser
			{
				uuid = System.Guid.NewGuid().ToString(),
				classUuid = ClassHeader.ActiveClass.ClassId,
				userUuid = id
			});

			dataRepository.PostClassUsers(classUsersToPost);

			var teacherUuid = dataRepository.TeacherId;
			foreach (var studentId in studentIds)
			{
				await dataRepository.DeleteTeachersInvite(teacherUuid, studentId);
			}

			await dataRepository.FetchDataAsync();
			
			// Rows are added from the refetched profiles; ids without a profile add nothing, and
			// ids already listed are skipped by the duplicate check.
			var profilesToRefresh = dataRepository.Data.Profiles
				.Where(p => studentIds.Contains(p.uuid));

			profilesToRefresh
				.ForEach(AddStudentToClassList);
			
			_selectStudentsToClassList.ClearAll();
		}

		/// <summary>
		/// Puts every row into choose mode and shows the choose buttons, hiding the same controls
		/// as delete mode.
		/// </summary>
		private void SetChooseMode()
		{
			foreach (var item in Items)
			{
				item.SetChooseMode(true);
			}

			_chooseModeButtons.SetActive(true);

			foreach (var uiGo in _uiToHideInDeleteMode)
			{
				uiGo.SetActive(false);
			}
		}

		/// <summary>
		/// Only switches each row's toggle on; it does not leave choose mode.
		/// </summary>
		private void OnChooseAllPressed()
		{
			foreach (var item in Items)
			{
				item.Toggle.isOn = true;
			}
		}

		/// <summary>
		/// Reverses SetChooseMode, but it leaves the toggles in their current state.
		/// </summary>
		private void CancelChooseMode()
		{
			foreach (var item in Items)
			{
				item.SetChooseMode(false);
			}

			_chooseModeButtons.SetActive(false);

			foreach (var uiGo in _uiToHideInDeleteMode)
			{
				uiGo.SetActive(true);
			}
		}
	}
}
