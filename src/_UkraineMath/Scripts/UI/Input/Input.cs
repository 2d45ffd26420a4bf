// Imported by StepName; nothing of it is used there.
namespace _UkraineMath.Scripts.UI.Input
{
}
