/*
 * Interaction stages, from playing through feedback and correct answers to completion; None is the
 * default.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.BaseInteraction
{
    public enum InteractionState
    {
        None,
        Playing,
        GiveFeedbackSuccess,
        GiveFeedbackFail,
        ShowFeedback,
        ShowCorrectAnswers,
        Completed,
    }
}
