// Stand-in for SRDebugger (the in-game options panel): the options attributes, the property-changed
// delegate of SROptions, and the registry of option containers the panel lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void SROptionsPropertyChanged(object sender, string propertyName);

namespace SRDebugger
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IncrementAttribute : Attribute
    {
        public readonly double Increment;
        public IncrementAttribute(double increment) { Increment = increment; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NumberRangeAttribute : Attribute
    {
        public readonly double Min, Max;
        public NumberRangeAttribute(double min, double max) { Min = min; Max = max; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class SortAttribute : Attribute
    {
        public readonly int SortPriority;
        public SortAttribute(int priority) { SortPriority = priority; }
    }
}

namespace SRDebugger.Internal
{
    // The option containers registered with the debug panel (the SROptions instance, others).
    public class InternalOptionsRegistry
    {
        private readonly List<object> containers = new List<object>();

        public IReadOnlyList<object> OptionContainers => containers;

        public void AddOptionContainer(object container)
        {
            if (container == null) throw new ArgumentNullException(nameof(container));
            if (containers.Contains(container)) return;
            containers.Add(container);
        }
    }
}
