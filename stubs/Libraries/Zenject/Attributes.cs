// Stand-in for Zenject's attributes, interfaces and exception ([Inject], [InjectOptional], IInitializable, ...).
using System;

namespace Zenject
{
    // Where a dependency is looked up: this container and its parents (Any), this one only, or the parents.
    public enum InjectSources { Any, Local, Parent, AnyParent }

    public abstract class InjectAttributeBase : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
        public InjectSources Source { get; set; }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : InjectAttributeBase { }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    // Initialize is called once, at the first frame after its context has installed (before Start messages).
    public interface IInitializable { void Initialize(); }
    // Tick is called every frame after Update; LateTick after LateUpdate; until the context is destroyed.
    public interface ITickable { void Tick(); }
    public interface ILateTickable { void LateTick(); }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }
}
