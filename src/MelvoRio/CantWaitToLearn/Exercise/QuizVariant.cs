/*
 * Three quiz variants: PictureQuestion, PictureAnswers and Textual.
 */
namespace MelvoRio.CantWaitToLearn.Exercise
{
    public enum QuizVariant
    {
        PictureQuestion,
        PictureAnswers,
        Textual,
    }
}
