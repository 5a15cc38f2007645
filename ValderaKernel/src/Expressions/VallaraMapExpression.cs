/*
 * Evaluates map[key]: it evaluates a map-valued expression and looks up the value of a key
 * expression in it. The constructor reads the key and value domains from the map expression's
 * domain, which must be a VallaraMap.Domain or the cast throws. Only maps of type
 * VallaraMap.Builder can be written to; SetValue adds the key and value to the builder. The value
 * domain supplies this node's domain and its edit constraints.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Runtime.Remoting;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Reflection;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Expressions
{
	public sealed class VallaraMapExpression:VallaraExpression
	{
		#region Fields
		private readonly VallaraExpression _mapExp;
		private readonly VallaraExpression _keyExp;
		private readonly VallaraDomain _keyDomain;
		private readonly VallaraDomain _valueDomain;
		/// <summary>
		/// True only when the map domain's type is exactly VallaraMap.Builder; it chooses the cast
		/// in GetValue and is the whole answer for IsAssignable.
		/// </summary>
		private readonly bool _isBuilder;
		#endregion

		#region Constructors
		public VallaraMapExpression(VallaraExpression mapExp, VallaraExpression keyExp)
		{	
			VallaraMap.Domain mapDom=(VallaraMap.Domain)mapExp.Domain;
			_keyDomain=mapDom.KeyDomain;
			_valueDomain=mapDom.ValueDomain;
			_isBuilder=(mapDom.Type==typeof(VallaraMap.Builder));
			_mapExp=mapExp;
			// The key is wrapped by the key domain so that lookups and adds use values fitting
			// that domain.
			_keyExp=_keyDomain.MakeAssignableExpression(keyExp);
		}
		#endregion

		#region Domain
		public override VallaraDomain ThisDomain 
		{
			get { return _mapExp.ThisDomain; }
		}
		#endregion

		#region Accessors
		public VallaraExpression KeyExp
		{
			get { return _keyExp;}
		}
		public VallaraExpression MapExp
		{
			get { return _mapExp;}
		}

		#endregion

		#region SubExpressions
		/// <summary>
		/// Gets the subExpressions
		/// </summary>
		internal override IEnumerable<VallaraExpression> GetSubExpressions()
		{
			if(_mapExp!=null)
				yield return _mapExp;
			if(_keyExp!=null)
				yield return _keyExp;
	
		}
		#endregion	

		#region GetValue
		protected internal override object GetValue(PrinoraContext context, object thisObj)
		{
			// Builder and plain maps are cast on separate paths; in both, a null map returns null
			// before the key is evaluated.
			if(_isBuilder)
			{
				VallaraMap.Builder map=(VallaraMap.Builder)_mapExp.GetValue(context, thisObj);
				if(map==null)
					return null;
				object keyValue=_keyExp.GetValue(context, thisObj);
				return map.Lookup(keyValue);
			}
			VallaraMap map2=(VallaraMap)_mapExp.GetValue(context, thisObj);
			if(map2==null)
				return null;
			object keyValue2=_keyExp.GetValue(context, thisObj);
			return map2.Lookup(keyValue2);
		}
		#endregion

		#region SetValue
		protected internal override void SetValue(PrinoraContext context, object thisObj, object val)
		{
			// Casts to Builder with no _isBuilder check; callers are expected to test IsAssignable
			// first, and a null map throws with the map expression in the message.
			VallaraMap.Builder map=(VallaraMap.Builder)_mapExp.GetValue(context, thisObj);
			if(map==null)
				throw new VallaraException("cannot assign to null map: "+_mapExp);
			object keyValue=_keyExp.GetValue(context, thisObj);
			map.Add(keyValue,val);
		}
		#endregion

		#region Domain
		public override VallaraDomain Domain
		{
			get { return _valueDomain;}
		}
		#endregion

		#region Format
		public override string Format(bool exact)
		{
			return _mapExp.Format(exact)
				+"["+_keyExp.Format(exact)+"]";
		}
		#endregion

		#region IsAssignable
		public override bool IsAssignable
		{
			get { return _isBuilder; }
		}
		#endregion

		#region PropagateOperation
		public override bool PropagateOperation(VallaraOperation operation,
												VallaraOperationParameter parameter)
		{//if null returns true
			// The map expression is visited before the key, and a false result from the map skips
			// the key.
			return operation.ApplyTo(_mapExp,parameter)&&operation.ApplyTo(_keyExp,parameter);
		}
		#endregion

		#region AddConstraints
		public override void AddEditConstraints(VallaraEvaluationContext evalContext,
											object thisObj,
												string bindingName,
											VallaraValidateConstraints constraints)
		{
			// Constraints come from the value domain, with this node passed as the property
			// expression.
			_valueDomain.AddPropertyConstraints(evalContext,thisObj,this,bindingName,constraints);
		}
		#endregion
	}
}
