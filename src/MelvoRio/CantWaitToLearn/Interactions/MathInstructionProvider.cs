/*
 * A subclass of BaseInstructionProvider that adds no members.
 */
namespace MelvoRio.CantWaitToLearn.Interactions
{
    public class MathInstructionProvider : BaseInstructionProvider
    {
    }
}
