/*
 * Content kinds for sound match: none, audio, image or text.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch
{
    public enum SimpleSoundMatchContentType
    {
        None,
        Audio,
        Image,
        Text,
    }
}
