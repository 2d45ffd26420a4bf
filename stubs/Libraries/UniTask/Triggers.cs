// Stand-in for UniTask's Triggers (AsyncDestroyTrigger). The game only imports the namespace; this plain class
// keeps its one type there.
namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncDestroyTrigger { }
}
