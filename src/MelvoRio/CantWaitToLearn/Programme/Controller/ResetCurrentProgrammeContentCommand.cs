/*
 * Reloads the programme-specific assets for whichever programme ProgrammeLibrary currently holds.
 * Execute returns at once when no programme is current. Otherwise it awaits every injected
 * IProgrammeResettableProvider reset in parallel and loads the programme's remote content. It then
 * registers fonts, the default font and colours, and feeds each localization CSV found by
 * PersistentContentService to the LocalizationProvider. Finally it has each image, item, reward,
 * grade, spritesheet and overworld provider reload. The resets are awaited as a group, so all of
 * them finish before any loading begins.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Colors;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Localization;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Programme.Provider;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Overworld;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Controller
{
    public class ResetCurrentProgrammeContentCommand
    {
        [Inject] private readonly ProgrammeLibrary programmeLibrary;

        [Inject] private readonly FontProvider fontProvider;
        [Inject] private readonly RuntimeColorProvider colorProvider;
        [Inject] private readonly PersistentContentService persistentContentService;
        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly LocalizationProvider localizationProvider;

        [Inject] private readonly MajorUpgradesImageProvider majorUpgradesImageProvider;
        [Inject] private readonly MinorUpgradesImageProvider minorUpgradesImageProvider;
        [Inject] private readonly InteractionItemProvider interactionItemProvider;
        [Inject] private readonly RewardProvider rewardProvider;
        [Inject] private readonly GradeDataProvider gradeDataProvider;
        [Inject] private readonly GradeBackgroundsImageProvider gradeBackgroundsImageProvider;
        [Inject] private readonly CharactersImageProvider charactersImageProvider;
        [Inject] private readonly GamesPerBuildingImageProvider gamesPerBuildingImageProvider;
        [Inject] private readonly SpritesheetProvider spritesheetProvider;
        [Inject] private readonly OverworldConfigProvider overworldConfigProvider;

        [Inject] private readonly List<IProgrammeResettableProvider> programmeResettableProviders;

        public async UniTask Execute()
        {
            // Returns without touching any provider when no programme is set.
            if (!programmeLibrary.HasCurrentProgramme)
            {                
                return;
            }

            Model.Programme programme = programmeLibrary.CurrentProgramme;

            // WhenAll runs the resets concurrently; an exception from any of them propagates and
            // stops every load below.
            await UniTask.WhenAll(programmeResettableProviders.Select((p) => p.Reset()));


            remoteContentService.LoadProgrammeContent(programme);

            // The default font is set only after AddFonts completes, so it may name one of the
            // fonts just added.
            await fontProvider.AddFonts(programme.Fonts);
            fontProvider.SetDefaultFont(programme.DefaultFont);
            await colorProvider.AddColors(programme.Colors);

            // Collects full paths of .csv files under localization; each is read whole and passed
            // to LoadLocalization one at a time, in the order returned.
            string[] files = persistentContentService.GetAllFileFullPaths("localization", "", "*.csv");

            foreach (string file in files)
            {

                // ReadAllText is synchronous and throws on an unreadable file, which aborts the
                // remaining loads.
                string content = File.ReadAllText(file);
                localizationProvider.LoadLocalization(content);
            }

            // None of these provider loads is awaited; they run one after another once
            // localization has loaded.
            minorUpgradesImageProvider.LoadEntryCollection();
            majorUpgradesImageProvider.LoadEntryCollection();
            interactionItemProvider.LoadEntryCollection();
            rewardProvider.LoadEntryCollection();
            gradeDataProvider.LoadConfigFromJson();
            gradeBackgroundsImageProvider.LoadEntryCollection();
            charactersImageProvider.LoadEntryCollection();
            gamesPerBuildingImageProvider.LoadEntryCollection();
            spritesheetProvider.LoadEntryCollection();

            // The return value is dropped, so this call matters only for what GetConfig does
            // inside the provider.
            overworldConfigProvider.GetConfig();
        }

        /// <summary>
        /// Parameterless Zenject factory; ChangeProgrammeCommand creates a fresh instance on each
        /// programme change.
        /// </summary>
        public class Factory : PlaceholderFactory<ResetCurrentProgrammeContentCommand>
        {

        }
    }
}
