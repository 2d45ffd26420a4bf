/*
 * Settings for producing arithmetic equations: a value range, switches for zeros, negative
 * outcomes, fractions and carrying, and a flag with a list of fixed equations.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    
    public class EquationSettings
    {
        public bool AllowZeros { get; set; }

        public bool AllowNegativeOutCome { get; set; }
        
        public bool AllowFractions { get; set; }
        
        public bool AllowCarryOverOrBorrowing { get; set; }
        
        public int MinValue { get; set; }
        
        public int MaxValue { get; set; }
        
        public bool UseCustomEquation { get; set; }

        public List<EquationData> Equations { get; set; }

        /// <summary>
        /// By default, negatives, fractions and zeros are off, carrying is on, the range runs from
        /// -1000 to 1000, and custom equations are off.
        /// </summary>
        public EquationSettings(bool allowNegativeOutCome = false, bool allowFractions = false, bool allowZeros = false, bool allowCarryOverOrBorrowing = true, int minValue = -1000, int maxValue = 1000, bool useCustomEquation = false, List<EquationData> equations = null)
        {
            AllowNegativeOutCome = allowNegativeOutCome;
            AllowFractions = allowFractions;
            AllowCarryOverOrBorrowing = allowCarryOverOrBorrowing;
            AllowZeros = allowZeros;
            MinValue = minValue;
            MaxValue = maxValue;
            UseCustomEquation = useCustomEquation;
            // A null argument becomes an empty list, so Equations is non-null right after
            // construction.
            Equations = equations ?? new List<EquationData>();
        }
    }
    
    /// <summary>
    /// One fixed equation, made of two integer operands and an operator given as a symbol string.
    /// </summary>
    [Serializable]
    public class EquationData
    {
        public int FirstOperand;
        public string OperatorSymbol;
        public int SecondOperand;
    }
}
