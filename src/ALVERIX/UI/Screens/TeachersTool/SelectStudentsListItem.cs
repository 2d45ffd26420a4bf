/*
 * Fills one selectable student row with a name, an age and an avatar picked by name from a fixed
 * sprite set.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool {
    
    public class SelectStudentsListItem : ListViewItem {
        [SerializeField] TextMeshProUGUI _studentName;
        [SerializeField] TextMeshProUGUI _studentAge;
        [SerializeField] Image _studentAvatar;
        [SerializeField] Sprite[] _avatars;

        public override string SearchKey => _studentName.text;
        public string StudentId { get; private set; }
        
        public void Init(string studentId, string studentName, string avatarId, int age) {
            StudentId = studentId;
            _studentName.text = studentName;
            // Takes the first sprite whose asset name equals avatarId; null when none matches.
            var spriteAvatar =_avatars.FirstOrDefault(avatarSprite => avatarSprite.name == avatarId);
            
            // An age of 0 or less leaves the label's existing text untouched.
            if (age > 0) {
                _studentAge.text = $"{age} років";
            }
            
            // Without a match the avatar keeps its current sprite.
            if (_studentAvatar != null && spriteAvatar != null) {
                _studentAvatar.sprite = spriteAvatar;
            }
        }
    }
}
