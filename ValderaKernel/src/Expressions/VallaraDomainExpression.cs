using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{

    /// <summary>Expression on a C# enum field.E.g: .T(C.Product.State).Label</summary>
    public sealed class VallaraCSharpEnumExpression : VallaraExpression
    {
        private readonly VallaraExpression _target;
        private readonly string _fieldName;
        private readonly VallaraCSharpEnum.Domain _enumDomain;

        /// <summary>Constructor.</summary>
        /// <param name="target">Expression designating the otbject that contains this field.</param>
        /// <param name="fieldName">The field name</param>
        /// <param name="domain">The enum domain</param>
        public VallaraCSharpEnumExpression(VallaraExpression target, string fieldName, VallaraCSharpEnum.Domain domain)
        {
            _target=target;
            _fieldName=fieldName;
            _enumDomain=domain;
        }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            // Target is optional here, but GetValue and PropagateOperation both use it without a
            // null check.
            if (_target!=null)
                yield return _target;
        }

        /// <summary>Domain this expression computes.</summary>
        public override VallaraDomain Domain
        {
            get
            {
                // Field names are compared by ordinal, case-sensitive match. An unknown name is
                // typed as a string, and GetValue returns an empty string for it.
                if (_fieldName.Equals("Label"))
                    return VallaraString.DefaultDomain;
                if (_fieldName.Equals("Code"))
                    return _enumDomain.UnderlyingDomain;
                if (_fieldName.Equals("Position"))
                    return VallaraInteger.Int16Domain;
                return VallaraString.DefaultDomain;
            }
        }

        /// <summary>Domain of 'this' object.</summary>
        public override VallaraDomain ThisDomain
        {
            get { return _target==null ? null : _target.ThisDomain; }
        }

        /// <summary>Compute the value of this expression.</summary>
        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            object val1 = _target.GetValue(context, thisObj);
            if (_fieldName.Equals("Label"))
            {
                // A non-enum value, including null, is passed through unchanged and not labelled.
                if (val1!=null && val1.GetType().IsEnum)
                    return _enumDomain.GetLocalizedLabel(val1);
                return val1;
            }
            else if (_fieldName.Equals("Code"))
            {
                // Code converts any value, including null, through the underlying domain, with no
                // check that it is an enum.
                return _enumDomain.UnderlyingDomain.ConvertValue(val1);
            }
            else if (_fieldName.Equals("Position"))
            {
                // A null or non-enum value yields -1 as its position.
                if (val1!=null && val1.GetType().IsEnum)
                    return _enumDomain.GetMemberPosition(val1);
                return -1;
            }

            return "";
        }

        /// <summary>Set the value of this expression.</summary>
        protected internal override void SetValue(PrinoraContext context, object thisObj, object val)
        {
            throw new VallaraException("NIY");
        }

        /// <summary>True if the receiver derives from an updatable property.</summary>
        public override bool IsAssignable
        {
            // The expression is never assignable, which matches SetValue always throwing.
            get { return false; }
        }

        /// <summary>Format the expression into a string.</summary>
        public override string Format(bool exact)
        {
            return "";
        }

        /// <summary>Returns true if the argument is absorbed by the operation.</summary>
        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            return operation.ApplyTo(_target, parameter);
        }

        /// <summary>Adds edit constraints that apply to this expression.</summary>
        public override void AddEditConstraints(VallaraEvaluationContext evalContext, object thisObj, string bindingName, VallaraValidateConstraints constraints)
        {
            Domain.AddPropertyConstraints(evalContext, thisObj, this, bindingName, constraints);
        }

        /// <summary>The expression on which this apply.</summary>
        public VallaraExpression Target
        {
            get { return _target; }
        }
    }


    /// <summary>Array of expressions.E.g: {.F(123),.V(abc).}</summary>
    public sealed class VallaraArrayExpression : VallaraExpression
    {
        private readonly VallaraDomain _domain;
        private readonly VallaraExpression[] _valueExpressions;

        /// <summary>Constructor.</summary>
        /// <param name="domain">The domain of this array.</param>
        /// <param name="valueExpressions">The array contents.</param>
        public VallaraArrayExpression(VallaraDomain domain, VallaraExpression[] valueExpressions)
        {
            _domain=domain;
            _valueExpressions=valueExpressions;
        }

        /// <summary>Domain this expression computes.</summary>
        public override VallaraDomain Domain
        {
            get { return _domain; }
        }

        internal override IEnumerable<VallaraExpression> GetSubExpressions()
        {
            return _valueExpressions;
        }

        /// <summary>Domain of 'this' object.</summary>
        public override VallaraDomain ThisDomain
        {
            get { return null; }
        }

        /// <summary>Compute the value of this expression.</summary>
        protected internal override object GetValue(PrinoraContext context, object thisObj)
        {
            // The array element type comes from the domain's array type, so the domain must
            // describe an array of reference elements. A value-type element array fails the cast
            // to object[].
            object[] res = (object[])System.Array.CreateInstance(_domain.Type.GetElementType(), _valueExpressions.Length);
            for (int i = 0; i<_valueExpressions.Length; i++)
            {
                // Elements are evaluated in order against the same context and this object. A
                // value that does not match the element type throws when stored.
                object val = _valueExpressions[i].GetValue(context, thisObj);
                res[i]=val;
            }

            return res;
        }

        /// <summary>Format the expression into a string.</summary>
        public override string Format(bool exact)
        {
            return FormatArray(_valueExpressions, exact, "[", ", ", "]");
        }

        /// <summary>Returns true if the argument is absorbed by the operation.</summary>
        public override bool PropagateOperation(VallaraOperation operation, VallaraOperationParameter parameter)
        {
            return ArrayPropagate(_valueExpressions, operation, parameter);
        }
    }

    /// <summary>Abstract class for statement expressions</summary>
    public abstract class VallaraStatement : VallaraExpression
    {
        /// <summary>Domain of the statement.</summary>
        public override VallaraDomain Domain
        {
            // Statements evaluate to the void domain. VoidValue is the single shared instance that
            // stands for their result.
            get { return VallaraCSharpObject.VoidDomain; }
        }

        /// <summary>Domain of 'this' object.</summary>
        public override VallaraDomain ThisDomain
        {
            get { return null; }
        }

        /// <summary>Constant to be used as the unique VOID value for evaluation of statements.</summary>
        public readonly static object VoidValue = new object();

        /// <summary>Does nothing. Just to avoid recursion in VallaraExpression constructor.</summary>
        public override VallaraExpression MakeStatement()
        {
            // Returning itself stops MakeStatement from wrapping a statement again.
            return this;
        }

        protected VallaraStatement() {}
    }

}
