using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.Domains {
    /// <summary>
    /// Contains all Constraints to verify input for a given field
    /// </summary>
    public class VallaraValidateConstraints : IEnumerable<VallaraValidateElement>{

        private VallaraArrayList _validateConstraints;       // Contains all validation constraints

        public VallaraValidateConstraints(){
            _validateConstraints = new VallaraArrayList();
        }

        /// <summary>
        /// Validation constraint elements count.
        /// </summary>
        public int ValidationCount{
            get { return _validateConstraints.Count; }
        }

        /// <summary>
        /// Gets a Validate Element by index.
        /// </summary>
        /// <param name="index">The valide element index.</param>
        /// <returns>The validate element</returns>
        public VallaraValidateElement this[int index] {
            // The stored item is cast back to VallaraValidateElement.
            get { return (VallaraValidateElement)_validateConstraints[index]; }
        }
        
        /// <summary>
        /// Gets a Validate Element by index.
        /// </summary>
        /// <param name="index">The valide element index.</param>
        /// <returns>The validate element</returns>
        public VallaraValidateElement GetValidateElement(int index)
        {
            return (VallaraValidateElement)_validateConstraints[index];
        }

        /// <summary>Adds a static validation element.</summary>
        /// <param name="elt">The validation element.</param>
        public void AddRawValidation(VallaraValidateElement elt)
        {
            // The element is appended as given, with no duplicate check.
            _validateConstraints.Add(elt);
        }

        /// <summary>
        /// Inserts a static validation element.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="elt">The validation element.</param>
        public void InsertRawValidation(Int32 index, VallaraValidateElement elt)
        {
            // Insertion bypasses the duplicate checks. The position changes the order in which the
            // elements are enumerated.
            _validateConstraints.Insert(index, elt);
        }

        /// <summary>Adds a validation element for a date pattern and format</summary>
        /// <param name="bindingName">Name of the binding.</param>
        /// <param name="fmt">The format validation.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddDateValidation(String bindingName,String fmt, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, VallaraValidateElement.FieldTypeEnum.Date);

            // A date format check is stored as a Compare with no operator and an empty value. The
            // pattern itself is kept in TypeFormat.
            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Compare; 
            elt.Message = errorMessage;
            elt.Operator = VallaraValidateElement.OperatorEnum.None;
            elt.Value = "";
            elt.TypeFormat = fmt;
            _validateConstraints.Add(elt);
        }
        
        /// <summary>
        /// Adds a validation element for a data type.
        /// </summary>
        /// <param name="bindingName">Name of the binding.</param>
        /// <param name="type">The validation data type.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddTypeValidation(String bindingName, VallaraValidateElement.FieldTypeEnum type, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, type);


            // The operator is not set here, so it keeps whatever value the constructor gives it.
            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Type; 
            elt.Message = errorMessage;
            elt.Value = "";
            _validateConstraints.Add(elt);
        }
        
        /// <summary>Adds a validation element for data with min and max value ( range)</summary>
        /// <param name="bindingName">Name of the binding.</param>
        /// <param name="type">The type.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximium value.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddRangeValidation(String bindingName, VallaraValidateElement.FieldTypeEnum type, String min, String max, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, type);

            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Range; 
            elt.Message = errorMessage;
            elt.Operator = VallaraValidateElement.OperatorEnum.None;
            // Min and max are joined into one string with a semicolon, min first. For example, min
            // "1" and max "10" give "1;10". Neither bound is checked or parsed here.
            elt.Value = min + ";" + max;
            _validateConstraints.Add(elt);
        }

        /// <summary>
        /// Adds a validation element for data with a minimum limit.
        /// </summary>
        /// <param name="bindingName">Name of the binding.</param>
        /// <param name="type">The type.</param>
        /// <param name="min">The minimum valuel.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddMinValidation(String bindingName, VallaraValidateElement.FieldTypeEnum type, String min, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, type);
            
            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Compare; 
            elt.Message = errorMessage;
            // The bound is inclusive: a value equal to min passes.
            elt.Operator = VallaraValidateElement.OperatorEnum.GreaterOrEqual;
            elt.Value = min;
            _validateConstraints.Add(elt);
        }

        /// <summary>
        /// Adds a validation element for data with a maximum limit.
        /// </summary>
        /// <param name="bindingName">Name of the binding.</param>
        /// <param name="type">The type.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddMaxValidation(String bindingName, VallaraValidateElement.FieldTypeEnum type, String max, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, type);

            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Compare; 
            elt.Message = errorMessage;
            // The bound is inclusive: a value equal to max passes.
            elt.Operator = VallaraValidateElement.OperatorEnum.LessOrEqual;
            elt.Value = max;
            _validateConstraints.Add(elt);
        }

        /// <summary>
        /// Adds a validation element for mandatory data.
        /// </summary>
        /// <param name="bindingName">Name of the binding.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddMandatory(String bindingName, String errorMessage)
        {
            // Test if mandatory constraint not already exists (Used to merge inheritance dictionnary)
            if (_getConstraint(bindingName,VallaraValidateElement.ValidationTypeEnum.Mandatory) != null)
                return;

            // Mandatory checks use the Default field type because they do not depend on the
            // field's data type.
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, VallaraValidateElement.FieldTypeEnum.Default);

            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Mandatory; 
            elt.Message = errorMessage;
            elt.Operator = VallaraValidateElement.OperatorEnum.None;
            elt.Value = "";
            _validateConstraints.Add(elt);
            
        }

        public void AddUppercase(String bindingName)
        {
            // Test if Uppercase constraint not already exists (Used to merge inheritance dictionnary)
            if (_getConstraint(bindingName, VallaraValidateElement.ValidationTypeEnum.Uppercase) != null)
                return;

            // No message is set, so an uppercase element carries only what the constructor gives
            // it.
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, VallaraValidateElement.FieldTypeEnum.Default);

            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Uppercase;
            elt.Operator = VallaraValidateElement.OperatorEnum.None;
            elt.Value = "";
            _validateConstraints.Add(elt);

        }

        public void AddDecimalConstraint(String bindingName, VallaraValidateElement.OperatorEnum op, Int32 scale, Int32 precision, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, VallaraValidateElement.FieldTypeEnum.Decimal);

            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Type;
            elt.Message = errorMessage;
            // Scale comes before precision. For example, scale 2 and precision 10 give "2;10". The
            // value is stored under the Type validation, not a separate kind, and is told apart by
            // its Decimal field type.
            elt.Value = scale + ";" + precision;
            elt.Operator = op;
            _validateConstraints.Add(elt);
        }

        public void AddStringLengthValidation(String bindingName, VallaraValidateElement.OperatorEnum op,Int32 maxLength, String errorMessage)
        {
            VallaraValidateElement elt = new VallaraValidateElement(bindingName, VallaraValidateElement.FieldTypeEnum.Default);

            elt.ValidationType = VallaraValidateElement.ValidationTypeEnum.Length;
            elt.Message = errorMessage;
            elt.Operator = op;
            // The length is stored as text. For example, 50 becomes "50".
            elt.Value = maxLength.ToString();
            _validateConstraints.Add(elt);
        }

        /// <summary>
        /// Merges the specified constraints
        /// </summary>
        /// <param name="mergeConstraints">The merge constraints.</param>
        public void Merge(VallaraValidateConstraints mergeConstraints)
        {
            // Each element goes through AddRawValidation, so the duplicate checks of AddMandatory
            // and AddUppercase are not applied here. Elements already present in this list are
            // kept, and the merged ones are appended after them.
            for (Int32 i = 0; i < mergeConstraints.ValidationCount; i++)
            {
                VallaraValidateElement element = mergeConstraints.GetValidateElement(i);
                // The same element instance is shared with the source list, so changing it through
                // one list also changes what the other list sees.
                AddRawValidation(element);

            }
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<VallaraValidateElement> GetEnumerator()
        {
            // Elements come out in the order they were added or inserted. Each one is cast, so the
            // list must hold only VallaraValidateElement objects.
            foreach (VallaraValidateElement elt in _validateConstraints)
                yield return elt;
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Privates

		/// <summary>
		/// Gets a constraint.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="validationType">Type of the validation.</param>
        private VallaraValidateElement _getConstraint(String name, VallaraValidateElement.ValidationTypeEnum validationType)
        {
            // Mandatory and uppercase elements are always stored with OperatorEnum.None, so this
            // overload finds them. If their operator changed, the duplicate check in AddMandatory
            // and AddUppercase would stop matching and duplicates would be added.
            return _getConstraint(name, validationType, VallaraValidateElement.OperatorEnum.None);
        }

        /// <summary>
        /// Gets a constraint
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="validationType">Type of the validation.</param>
        /// <param name="op">The operator.</param>
        private VallaraValidateElement _getConstraint(String name, VallaraValidateElement.ValidationTypeEnum validationType, VallaraValidateElement.OperatorEnum op)
        {
            // Names are compared with the string equality operator, which is ordinal and
            // case-sensitive. "Code" and "code" count as two different fields, so a mandatory
            // check could be added once for each.
            foreach (VallaraValidateElement constraint in _validateConstraints)
                if ((constraint.Name == name) && (constraint.ValidationType == validationType)
                        && (constraint.Operator == op))
                {
                    return constraint;
                }

            return null;
        }
        #endregion
}

}
