/*
 * Holds one double per regulatory class in one of two binnings: an RCDouble for the standard class
 * list or an RFDouble for the reclassified list. Every constructor goes through
 * InitializeInternal, which stores exactly one backing value together with the matching class list
 * and names, and these setters are called nowhere else. Indexer, Total, operators, means, Append
 * and Clear all branch on UseReclassifiedBinning to reach the populated value, because the other
 * one stays null. Binary operations first check that both wrappers use the same binning.
 * Arithmetic returns new wrappers, while Append and Clear change the backing value in place.
 */
#region Using Statements

using Garvirel.Cafe.Generic;
using Garvirel.Cafe.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Garvirel.Cafe.Reporting
{
    [Serializable]
    internal class RcRfDoubleWrapper : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Starts every class at 0.0 in the chosen binning, giving the same contents as Zero.
        /// </summary>
        public RcRfDoubleWrapper(bool useReclassifiedBinning) : this(0.0, useReclassifiedBinning)
        {
            /* empty constructor body */
        }

        /// <summary>
        /// Uses Items.Initialize to fill each slot of a new backing value with initValue; for
        /// example, initValue 1.0 sets every class to 1.0, which One and therefore ++ and -- rely
        /// on.
        /// </summary>
        private RcRfDoubleWrapper(double initValue, bool useReclassifiedBinning)
        {
            if(useReclassifiedBinning)
            {
                var result = new RFDouble();
                result.Items.Initialize(() => initValue);
                InitializeInternal(null, result);
            }
            else
            {
                var result = new RCDouble();
                result.Items.Initialize(() => initValue);
                InitializeInternal(result, null);
            }
        }

        /// <summary>
        /// Wraps the given instance as is; the conversions and Clone hand in a cloned value, so the
        /// wrapper never holds the caller's instance.
        /// </summary>
        private RcRfDoubleWrapper(RFDouble initialValue)
        {
            InitializeInternal(null, initialValue);
        }

        private RcRfDoubleWrapper(RCDouble initialValue)
        {
            InitializeInternal(initialValue, null);
        }

        #endregion

        #region Public Indexers

        /// <summary>
        /// Reads and writes only the active backing value, so the same class maps to different
        /// storage depending on the binning.
        /// </summary>
        public double this[RegulatoryClass regClass]
        {
            get { return UseReclassifiedBinning ? RFValue[regClass] : RCValue[regClass]; }
            set
            {
                if(UseReclassifiedBinning)
                    RFValue[regClass] = value;
                else
                    RCValue[regClass] = value;
            }
        }

        #endregion

        #region Public Properties

        public double Total { get { return UseReclassifiedBinning ? RFValue.Total : RCValue.Total; } }

        /// <summary>
        /// In reclassified mode this holds RegClasses.RfList, not RegClasses.List, even though the
        /// name says RC.
        /// </summary>
        public RegulatoryClass[] RCList { get; private set; }

        public string[] RCNames { get; private set; }

        public bool UseReclassifiedBinning { get; private set; }

        #endregion

        #region Private Properties

        private RFDouble RFValue { get; set; }

        private RCDouble RCValue { get; set; }

        #endregion

        #region Public Static Methods

        public static RcRfDoubleWrapper Zero(bool useReclassifiedBinning)
        {
            return new RcRfDoubleWrapper(0.0, useReclassifiedBinning);
        }

        public static RcRfDoubleWrapper One(bool useReclassifiedBinning)
        {
            return new RcRfDoubleWrapper(1.0, useReclassifiedBinning);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the Items array of the active backing value; ToString, GetHashCode and Equals
        /// are all built on it.
        /// </summary>
        public double[] GetItems()
        {
            return UseReclassifiedBinning ? RFValue.Items : RCValue.Items;
        }

        #endregion

        #region Operator Overloads

        /// <summary>
        /// The check runs first, so value1's flag can choose the branch for both operands; each
        /// operator combines the backing values and wraps the result in a new instance.
        /// </summary>
        public static RcRfDoubleWrapper operator +(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            ThrowArgumentExceptionIfBinningMismatch(value1, value2);
            return value1.UseReclassifiedBinning
                ? new RcRfDoubleWrapper(value1.RFValue + value2.RFValue)
                : new RcRfDoubleWrapper(value1.RCValue + value2.RCValue);
        }

        public static RcRfDoubleWrapper operator -(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            ThrowArgumentExceptionIfBinningMismatch(value1, value2);
            return value1.UseReclassifiedBinning
                ? new RcRfDoubleWrapper(value1.RFValue - value2.RFValue)
                : new RcRfDoubleWrapper(value1.RCValue - value2.RCValue);
        }

        public static RcRfDoubleWrapper operator *(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            ThrowArgumentExceptionIfBinningMismatch(value1, value2);
            return value1.UseReclassifiedBinning
                ? new RcRfDoubleWrapper(value1.RFValue * value2.RFValue)
                : new RcRfDoubleWrapper(value1.RCValue * value2.RCValue);
        }

        public static RcRfDoubleWrapper operator /(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            ThrowArgumentExceptionIfBinningMismatch(value1, value2);
            return value1.UseReclassifiedBinning
                ? new RcRfDoubleWrapper(value1.RFValue / value2.RFValue)
                : new RcRfDoubleWrapper(value1.RCValue / value2.RCValue);
        }

        /// <summary>
        /// Delegates to the static Equals, so a null compared with a non-null wrapper yields false
        /// without comparing items.
        /// </summary>
        public static bool operator ==(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            return RcRfDoubleWrapper.Equals(value1, value2);
        }

        public static bool operator !=(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            return !RcRfDoubleWrapper.Equals(value1, value2);
        }

        /// <summary>
        /// Returns a clone rather than the same instance, so later changes to the result do not
        /// reach the operand.
        /// </summary>
        public static RcRfDoubleWrapper operator +(RcRfDoubleWrapper value)
        {
            return value.Clone();
        }

        /// <summary>
        /// Negation is computed as Zero minus value, which gives -x for each class in the operand's
        /// binning.
        /// </summary>
        public static RcRfDoubleWrapper operator -(RcRfDoubleWrapper value)
        {
            return RcRfDoubleWrapper.Zero(value.UseReclassifiedBinning) - value;
        }

        /// <summary>
        /// Builds a new wrapper with 1 added to every class, for example {2, 3} becomes {3, 4}; the
        /// original object is not changed.
        /// </summary>
        public static RcRfDoubleWrapper operator ++(RcRfDoubleWrapper value)
        {
            return value + RcRfDoubleWrapper.One(value.UseReclassifiedBinning);
        }

        public static RcRfDoubleWrapper operator --(RcRfDoubleWrapper value)
        {
            return value - RcRfDoubleWrapper.One(value.UseReclassifiedBinning);
        }

        /// <summary>
        /// Clones the argument before wrapping it, so the wrapper and the caller do not share a
        /// backing instance.
        /// </summary>
        public static explicit operator RcRfDoubleWrapper(RFDouble value)
        {
            return new RcRfDoubleWrapper(value.Clone());
        }

        public static explicit operator RcRfDoubleWrapper(RCDouble value)
        {
            return new RcRfDoubleWrapper(value.Clone());
        }

        #endregion

        #region ICloneable Implementation

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Public Methods

        public RcRfDoubleWrapper Clone()
        {
            // Clones only the active backing value; the private constructor then sets the flag,
            // list and names again.
            return UseReclassifiedBinning ? new RcRfDoubleWrapper(RFValue.Clone()) : new RcRfDoubleWrapper(RCValue.Clone());
        }

        /// <summary>
        /// Pairs each item with the RCNames entry of the same binning, so values and labels come
        /// from matching lists.
        /// </summary>
        public override string ToString()
        {
            return GenericsHelper.CalcString(GetItems(), RCNames);
        }

        public string ToString(string format)
        {
            return GenericsHelper.CalcString(GetItems(), RCNames, d => d.ToString(format));
        }

        public string ToString(int digits)
        {
            // Rounds each item to the given number of decimal places before formatting it.
            return GenericsHelper.CalcString(GetItems(), RCNames, d => Math.Round(d, digits).ToString());
        }

        /// <summary>
        /// The hash uses only the items and leaves out the binning flag; this still agrees with
        /// Equals, because equal wrappers have equal items.
        /// </summary>
        public override int GetHashCode()
        {
            return GenericsHelper.CalcHashCode(GetItems());
        }

        public override bool Equals(object obj)
        {
            var value = obj as RcRfDoubleWrapper;
            // If obj is not a wrapper, base.Equals compares references, and a non-wrapper can
            // never be this instance, so the result is false.
            return (object)value != null ? Equals(value) : base.Equals(obj);
        }

        public bool Equals(RcRfDoubleWrapper value)
        {
            return RcRfDoubleWrapper.Equals(this, value);
        }

        public static bool Equals(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            // The null-propagating comparison treats two nulls as having equal flags, and a null
            // against a wrapper as unequal; && then skips the item comparison whenever the flags
            // differ.
            return value1?.UseReclassifiedBinning == value2?.UseReclassifiedBinning && GenericsHelper.Equals(value1?.GetItems(), value2?.GetItems());
        }

        /// <summary>
        /// Passes the weight's backing value of the same binning to the mean calculation; a weight
        /// with a different binning throws before any arithmetic.
        /// </summary>
        public double CalcArithmaticMean(RegulatoryClass regClass, RcRfDoubleWrapper weight)
        {
            ThrowArgumentExceptionIfBinningMismatch(this, weight);
            return UseReclassifiedBinning ? RFValue.CalcArithmeticMean(regClass, weight.RFValue) : RCValue.CalcArithmeticMean(regClass, weight.RCValue);
        }

        public double CalcGeometricMean(RegulatoryClass regClass, RcRfDoubleWrapper weight)
        {
            ThrowArgumentExceptionIfBinningMismatch(this, weight);
            return UseReclassifiedBinning ? RFValue.CalcGeometricMean(regClass, weight.RFValue) : RCValue.CalcGeometricMean(regClass, weight.RCValue);
        }

        public double CalcHarmonicMean(RegulatoryClass regClass, RcRfDoubleWrapper weight)
        {
            ThrowArgumentExceptionIfBinningMismatch(this, weight);
            return UseReclassifiedBinning ? RFValue.CalcHarmonicMean(regClass, weight.RFValue) : RCValue.CalcHarmonicMean(regClass, weight.RCValue);
        }

        /// <summary>
        /// Changes this instance's backing value in place, unlike the operators, which return new
        /// wrappers.
        /// </summary>
        public void Append(RcRfDoubleWrapper value)
        {
            ThrowArgumentExceptionIfBinningMismatch(this, value);

            if(UseReclassifiedBinning)
                RFValue.Append(value.RFValue);
            else
                RCValue.Append(value.RCValue);
        }

        public void Clear()
        {
            if(UseReclassifiedBinning)
                RFValue.Clear(null);
            else
                RCValue.Clear(null);
        }

        /// <summary>
        /// Picks the index function that matches the binning, so the index fits the array returned
        /// by GetItems.
        /// </summary>
        public int GetIndex(RegulatoryClass regClass)
        {
            return UseReclassifiedBinning ? regClass.GetRfListIndex() : regClass.GetListIndex();
        }
        #endregion

        #region Private Static Methods

        private static void ThrowArgumentExceptionIfBinningMismatch(RcRfDoubleWrapper value1, RcRfDoubleWrapper value2)
        {
            // With lifted bool? comparison, a null against a non-null operand counts as a mismatch
            // and throws, while two nulls pass this check.
            if(value1?.UseReclassifiedBinning != value2?.UseReclassifiedBinning)
                throw new ArgumentException("The specified values must have equal 'UseReclassifiedBinning' properties.");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Requires exactly one non-null argument, and sets the flag, class list, names and backing
        /// value together so they always describe the same binning.
        /// </summary>
        private void InitializeInternal(RCDouble rcValue, RFDouble rfValue)
        {
            if(rcValue == null && rfValue == null)
                throw new ArgumentNullException(null, "Exactly one value must be initialized.");

            if(rcValue != null && rfValue != null)
                throw new ArgumentException("Exactly one value must be initialized.");

            if(rcValue == null)
            {
                UseReclassifiedBinning = true;
                RCList = RegClasses.RfList;
                RCNames = RegClasses.RfNames;
                RFValue = rfValue;
            }
            else
            {
                UseReclassifiedBinning = false;
                RCList = RegClasses.List;
                RCNames = RegClasses.Names;
                RCValue = rcValue;
            }
        }

        #endregion
    }
}
