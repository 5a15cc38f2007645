using System;
using System.Collections.Specialized;
using System.Globalization;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Core.Binding
{
	using VE = VallaraValidateElement;

	/// <summary>
	/// A submitted form: the values the request carries for the form's fields, checked against
	/// the form's constraints and written to the bound instance. The binding is the instance
	/// itself or an expression giving it.
	/// </summary>
	public class BaseFormContainer
	{
		private readonly ProgEvalContext _evalCtx;
		private readonly VallaraPropertyContainer _instance;
		private NameValueCollection _values = new NameValueCollection();

		public BaseFormContainer(ProgEvalContext evalCtx, object binding)
		{
			_evalCtx = evalCtx;
			VallaraExpression exp = ValdazaElement.GetExpression(binding);
			_instance = (VallaraPropertyContainer)(exp != null ? exp.GetValue(evalCtx, null) : binding);
		}

		public VallaraPropertyContainer Instance
		{
			get { return _instance; }
		}

		public void InitFromRequest(ValdazaConnector connector)
		{
			_values = new NameValueCollection(connector.FormValues);
		}

		/// <summary>
		/// Forgets the submitted values, so the form shows the instance's values again.
		/// </summary>
		public void ResetForm(VallaraErrorContainer errors, VallaraHashtable elementMap)
		{
			_values = new NameValueCollection();
		}

		/// <summary>
		/// Checks the submitted values: mandatory fields, number and date fields, text lengths;
		/// fields to upper-case are upper-cased. Each failure adds the constraint's message.
		/// </summary>
		public void ValidateBaseConstraints(ProgEvalContext evalCtx, VallaraErrorContainer errors, VallaraValidateConstraints constraints)
		{
			foreach (VE c in constraints)
			{
				string value = _values[c.Name];
				VE.ValidationTypeEnum kind = c.ValidationType;
				if ((object)kind == VE.ValidationTypeEnum.Uppercase)
				{
					if (value != null)
						_values[c.Name] = value.ToUpper();
					continue;
				}
				bool failed = false;
				if ((object)kind == VE.ValidationTypeEnum.Mandatory)
					failed = string.IsNullOrEmpty(value);
				else if (string.IsNullOrEmpty(value))
					continue;
				else if ((object)kind == VE.ValidationTypeEnum.Type && c.IsNumber)
				{
					decimal d;
					failed = !decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out d);
				}
				else if ((object)kind == VE.ValidationTypeEnum.Type && c.IsDate)
				{
					DateTime dt;
					failed = !DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt);
				}
				else if ((object)kind == VE.ValidationTypeEnum.Length)
				{
					int max = int.Parse(c.Value, CultureInfo.InvariantCulture);
					failed = (object)c.Operator == VE.OperatorEnum.LessThan ? value.Length >= max
						: (object)c.Operator == VE.OperatorEnum.Equal ? value.Length != max
						: value.Length > max;
				}
				if (failed)
					errors.AddError(_instance, c.Name, c.Message);
			}
		}

		/// <summary>
		/// Writes each submitted value of a field of this form (one mapped to an element of the
		/// form that is not read-only) to the instance property of the same name, parsed by the
		/// property's domain; a value that does not parse adds an error for the field.
		/// </summary>
		public void InitToInstance(ValdazaBindingContainerObject bindingObj, VallaraErrorContainer errors, VallaraHashtable elementMap, VallaraHashtable actionThisMap)
		{
			VallaraClassInstance target = _instance as VallaraClassInstance;
			if (target == null)
				return;
			foreach (string field in _values.AllKeys)
			{
				if (field == null)
					continue;
				ValdazaBindingObject elm = elementMap[bindingObj.GetHashCode() + "#" + field] as ValdazaBindingObject;
				if (elm == null || elm.GetReadOnly(_evalCtx))
					continue;
				VallaraProperty prop = target.GetFactory().GetPropertyByName(field);
				if (prop == null || !_instance.IsPropertyEditable(field))
					continue;
				try
				{
					prop.SetInstanceValue(target, prop.Domain.ParseValue(_values[field]));
				}
				catch (Exception e)
				{
					errors.AddError(_instance, field, e.Message);
				}
			}
		}
	}
}
