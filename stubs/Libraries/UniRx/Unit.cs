// Stand-in for UniRx's Unit: the value of observables that carry no data.
using System;

namespace UniRx
{
    [Serializable]
    public readonly struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = default;

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit a, Unit b) => true;
        public static bool operator !=(Unit a, Unit b) => false;
    }
}
