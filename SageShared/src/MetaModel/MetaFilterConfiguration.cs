using System;

namespace Sage.Shared.MetaModel
{
    /// <summary>
    /// A filter condition or a logical grouping of sub filters.
    /// </summary>
    [Serializable]
    public class MetaFilterConfiguration
    {
        /// <summary>
        /// Condition uses PropertyName, Operator and Value; the three operator kinds use SubFilters
        /// only.
        /// </summary>
        public enum FilterType { Condition, AndOperator, OrOperator, NotOperator };
        public enum OpEnum { None, EqualTo, LessThan, GreaterThan, LessThanOrEqual, GreaterThanOrEqual, StartingWith };

        private FilterType _type;
        private String _propertyName; // valid only when isCondition
        private OpEnum _operator; // valid only when isCondition
        private String _value; // valid only when isCondition
        /// <summary>
        /// Null for a condition node, because only the grouping constructor creates a list.
        /// </summary>
        private List _subFilters; // valid only when is a grouping operator

        /// <summary>
        /// Gets the string equivalent of the operator enum.
        /// </summary>
        /// <param name="op">The operator.</param>
        /// <returns>The string equivalent of the operator enum.</returns>
        public static string ToString(MetaFilterConfiguration.OpEnum op)
        {
            // The default branch catches integer values cast to OpEnum that are not defined
            // members.
            switch(op)
            {
                case MetaFilterConfiguration.OpEnum.None:
                    // None maps to an empty string rather than throwing.
                    return "";
                case MetaFilterConfiguration.OpEnum.EqualTo:
                    return "=";
                case MetaFilterConfiguration.OpEnum.LessThan:
                    return "<";
                case MetaFilterConfiguration.OpEnum.GreaterThan:
                    return ">";
                case MetaFilterConfiguration.OpEnum.LessThanOrEqual:
                    return "<=";
                case MetaFilterConfiguration.OpEnum.GreaterThanOrEqual:
                    return ">=";
                case MetaFilterConfiguration.OpEnum.StartingWith:
                    return "StartsWith";
                default:
                    throw new ApplicationException("bad op: " + op); 
            }
        }
        /// <summary>
        /// Returns a value indicating whether the operator is a unary operator.
        /// </summary>
        /// <param name="op">The operator.</param>
        /// <returns>true when the operator is unary.</returns>
        public static bool IsUnary(MetaFilterConfiguration.OpEnum op)
        {
            // No operator is treated as unary, so every condition needs a Value.
            return false;
        }

        /// <summary>
        /// The default is an empty AND group, giving the parameterless constructor serialization
        /// needs a valid grouping node.
        /// </summary>
        public MetaFilterConfiguration()
            : this(FilterType.AndOperator)
        {
        }

        public MetaFilterConfiguration(String propertyName, OpEnum op, String val)
        {
            _type = FilterType.Condition;
            _propertyName = propertyName;
            _operator = op;
            _value = val;
        }

        public MetaFilterConfiguration(FilterType logicalOperatorType)
        {
            // Only the three grouping types are accepted here; a Condition must use the
            // three-argument constructor.
            if (logicalOperatorType != FilterType.OrOperator 
                && logicalOperatorType != FilterType.AndOperator 
                && logicalOperatorType != FilterType.NotOperator)
                throw new ApplicationException("Invalid filter type");
            _type = logicalOperatorType;
            _subFilters = new List();
        }

        public FilterType Type
        {
            get { return _type; }
            // The setter is unchecked, so a node can be switched between a condition and a group
            // without PropertyName or SubFilters being adjusted.
            set { _type = value; }
        }

        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public OpEnum Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        public List SubFilters
        {
            get { return _subFilters; }
            set { _subFilters = value; }
        }

        [Serializable]
        public class List : System.Collections.ArrayList
        {
            public List()
            {
            }

            /// <summary>
            /// The cast throws InvalidCastException if a non-filter object was added through the
            /// untyped ArrayList methods.
            /// </summary>
            public new MetaFilterConfiguration this[int i]
            {
                get { return (MetaFilterConfiguration)base[i]; }
                set { base[i] = value; }
            }
        }
    }
}
