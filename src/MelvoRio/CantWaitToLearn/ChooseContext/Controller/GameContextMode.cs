/*
 * Game context mode, local or remote; Undefined is the zero default.
 */
namespace MelvoRio.CantWaitToLearn.ChooseContext.Controller
{
    public enum GameContextMode
    {
        Undefined,
        Local,
        Remote
    }
}
