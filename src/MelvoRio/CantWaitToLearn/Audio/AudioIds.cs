/*
 * Numeric ids for sound effects and music, grouped by region into ranges: UI, transitions,
 * feedback, VFX, theme elements, cutscene, ambient and catalog.
 */
namespace MelvoRio.CantWaitToLearn.Audio
{
    public enum AudioIds
    {
        #region Ui
        /// <summary>
        /// Click, AltClick and Pop all have the value 2, so they compare equal. Converting 2 to a
        /// string gives only one of the three names.
        /// </summary>
        Click = 2,
        AltClick = 2,
        Pop = 2,
        Woosh = 3,
        #endregion
        #region Transisions
        TransitionToNeighborhood = 100,
        TransitionFromNeighborhood = 101,
        TransitionToExercise = 102,
        BuildingEnter = 105,
        #endregion
        #region Feedback
        CorrectFeedback = 200,
        IncorrectFeedback = 201,
        AttemptLost = 202,
        ExerciseClear = 205,
        Progress = 207,
        BookFlip = 208,
        CloseBook = 209,
        SlideBook = 210,

        FlipBookPages = 211,
        #endregion
        #region VFX
        BossVictory = 250,
        BossReveal = 251,
        BadgeVictory = 300,
        Fanfare = 301,
        Trumpet = 302,
        BigWin = 303,
        Applause = 304,
        Pop2 = 305,
        RewardAvailable = 306,
        Pop3 = 307,
        #endregion
        #region urb 201 thema elements 
        MeterFill = 400,
        BubbleComplete = 401,
        #endregion
        #region cutscene
        CutscenePopIn = 500,
        #endregion
        #region ambient
        Grass = 600,
        Ambience = 601,
        Bell = 602,
        #endregion
        #region AudioCatalog
        /// <summary>
        /// The catalog ids start at 9001, far above every other range.
        /// </summary>
        GenericAmbient = 9001,
        GenericExerciseMusic = 9002,
        #endregion
    }
}
