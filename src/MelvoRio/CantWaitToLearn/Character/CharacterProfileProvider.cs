/*
 * Loads character profiles from the JSON files under content/characters on the first lookup and
 * serves them by character id. The dictionary is built once, while it is still null, and reused
 * after that.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Character
{
    public class CharacterProfileProvider
    {
        [Inject]
        protected PersistentContentService contentService;

        protected Dictionary<string, CharacterProfile> characterProfiles;

        public CharacterProfile GetCharacterProfile(string characterId)
        {
            if(characterProfiles == null)
                InitializeCharacterProfiles();

            // An unknown id leaves profile at its default value, so the method returns it instead
            // of throwing.
            characterProfiles.TryGetValue(characterId, out CharacterProfile profile);
            return profile;
        }

        protected void InitializeCharacterProfiles()
        {
            var filesNames = contentService.GetAllFileNamesWithoutExtension("content", "characters", "*.json");
            characterProfiles = new Dictionary<string, CharacterProfile>();
            foreach (var fileName in filesNames)
            {
                var characterProfile = contentService.LoadJson<CharacterProfile>("content", $"characters/{fileName}.json");
                // Add throws if two files share a CharacterId; the key comes from each file's
                // content, not from its file name.
                characterProfiles.Add(characterProfile.CharacterId, characterProfile);
            }
        }
    }
}
