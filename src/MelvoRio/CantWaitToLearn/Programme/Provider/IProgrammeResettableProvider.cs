/*
 * Programme provider that exposes a single asynchronous Reset.
 */
using Cysharp.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.Programme.Provider
{
    public interface IProgrammeResettableProvider
    {
        UniTask Reset();
    }
}
