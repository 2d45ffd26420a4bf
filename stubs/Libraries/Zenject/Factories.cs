// Stand-in for Zenject's PlaceholderFactory: Create(args) builds a new value through the container that bound
// the factory, passing the arguments to its constructor / [Inject] members by type, in order.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal interface IPlaceholderFactory
    {
        void Setup(DiContainer container, Type valueType);
    }

    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        private DiContainer container;
        private Type valueType = typeof(TValue);

        void IPlaceholderFactory.Setup(DiContainer container, Type valueType)
        {
            this.container = container;
            this.valueType = valueType;
        }

        internal TValue CreateWith(params TypedArg[] args)
        {
            if (container == null)
                throw new ZenjectException($"Factory '{DiContainer.TypeName(GetType())}' was not made by a container (bind it with BindFactory).");
            return (TValue)container.InstantiateInternal(valueType, new List<TypedArg>(args), null, null);
        }
    }

    /// <summary>
    /// Zenject's PlaceholderFactory classes also implement the matching IFactory interfaces, but
    /// these declare none, so code typed against IFactory cannot take one of them.
    /// </summary>
    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create() => CreateWith();
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1) => CreateWith(new TypedArg(typeof(TParam1), param1));
    }

    public class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) =>
            CreateWith(new TypedArg(typeof(TParam1), param1), new TypedArg(typeof(TParam2), param2));
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3) =>
            CreateWith(new TypedArg(typeof(TParam1), param1), new TypedArg(typeof(TParam2), param2), new TypedArg(typeof(TParam3), param3));
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4) =>
            CreateWith(new TypedArg(typeof(TParam1), param1), new TypedArg(typeof(TParam2), param2), new TypedArg(typeof(TParam3), param3), new TypedArg(typeof(TParam4), param4));
    }
}
