/*
 * Reads or writes a VallaraProperty on the evaluated object, or passes evaluation on to a
 * sub-expression when one is present. GetValue returns null for a null object, then prefers the
 * sub-expression, then uses the context-aware getter for VallaraBaseObject (with a special path
 * for Guid primary keys), then the plain getter for VallaraClassInstance. Writing needs a
 * VallaraClassInstance when there is no sub-expression. ToSql yields the property's SQL name,
 * wrapped for non-key enums on the Oracle dialect, and refuses volatile properties.
 */
using System.Data;
using System.Collections.Generic;
using System.Runtime.Remoting;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Expressions
{
	public sealed class VallaraPropertyExpression:VallaraExpression
	{
		#region Private Fields
		private readonly VallaraProperty _prop;
		/// <summary>
		/// When present it takes over GetValue, SetValue, IsAssignable, Domain and
		/// PropagateOperation; the property still drives ThisDomain, Format, edit constraints and
		/// ToSql.
		/// </summary>
		private readonly VallaraExpression _subExpression;
		#endregion

		#region Constructors
		public VallaraPropertyExpression(VallaraProperty prop,VallaraExpression subExpression)
		{
			_prop=prop;
			_subExpression=subExpression;	
		}
		#endregion

		#region Domain
		public override VallaraDomain ThisDomain 
		{
			get { return _prop.DeclaringClass; }
		}
		#endregion

		#region SubExpressions
		/// <summary>
		/// Gets the subExpressions
		/// </summary>
		internal override IEnumerable<VallaraExpression> GetSubExpressions()
		{	
			if(SubExpression!=null)
			{
				yield return SubExpression;
			}
		}
		#endregion	

		#region Accessors
		public VallaraExpression SubExpression 
		{ 
			get { return _subExpression; } 
		}
		public VallaraProperty Property 
		{ 
			get { return _prop; } 
		}
		#endregion
		#region Format
		public override string Format(bool exact)
		{
			// Formatting ignores both the exact flag and any sub-expression and gives only the
			// property name.
			return _prop.Name;
		}
		#endregion

		#region GetValue
		protected internal override object GetValue(PrinoraContext context,object thisObj)
		{	
			// A null object yields null even when a sub-expression exists; SetValue has no such
			// check.
			if(thisObj==null)
				return null;
			if(_subExpression!=null)
			{
				return _subExpression.GetValue(context,thisObj);
			}

			VallaraBaseObject obj=thisObj as VallaraBaseObject;
			if(obj!=null)
			{

				// Guid properties that are part of the primary key are read through the object's
				// own GuidPropertyValue rather than the property getter.
				if(_prop.Domain is VallaraGuid.Domain && _prop.BelongsToPrimaryKey)
					return obj.GuidPropertyValue(context, _prop);

				return _prop.GetInstanceValue(context, obj);    
			}
			// Plain class instances are read without the context.
			VallaraClassInstance inst=thisObj as VallaraClassInstance;
			if (inst!=null)
				return _prop.GetInstanceValue(inst);

			throw VallaraCore.InternalError("bad expression target: "+thisObj);
		}
		#endregion

		#region SetValue
		protected internal override void SetValue(PrinoraContext context,
									object thisObj,object val)
		{
			if(_subExpression!=null)
			{
				_subExpression.SetValue(context,thisObj,val);
			}
			else
			{
				// Without a sub-expression the target must be a VallaraClassInstance, or an
				// internal error is thrown.
				VallaraClassInstance obj=thisObj as VallaraClassInstance;
				if(obj!=null)
					_prop.SetInstanceValue(obj, val); 
				else
					throw VallaraCore.InternalError("bad expression target: "+thisObj);
			}
		}
		#endregion

		#region IsAssignable
		public override bool IsAssignable 
		{
			get 
			{
				if(_subExpression!=null)
					return _subExpression.IsAssignable;	
				else
					return true;
			}
		}
		#endregion	
		#region Domain
		public override VallaraDomain Domain 
		{
			get 
			{ 
				return _subExpression!=null 
					? _subExpression.Domain
					: _prop.Domain; 					
			}
		}
		#endregion

		#region PropagateOperation
		public override bool PropagateOperation(VallaraOperation operation,VallaraOperationParameter parameter)
		{
			return operation.ApplyTo(_subExpression,parameter);
		}
		#endregion

		#region AddConstraints
		public override void AddEditConstraints(VallaraEvaluationContext evalContext,
											object thisObj,
												string bindingName,
											VallaraValidateConstraints constraints)
		{
			// Edit-mandatory and primary-key properties both register a mandatory constraint; the
			// message comes from the object's world error provider when it has a world, else from
			// the generic meta string.
			if(_prop.IsEditMandatory || _prop.BelongsToPrimaryKey)
			{

				string msg;
				VallaraBaseObject it=thisObj as VallaraBaseObject;
				if(it==null|| it.World==null)
					msg=VallaraMetaStrings.PropertyIsMandatory(_prop);
				else
					msg=it.World.ErrorMessageProvider.MandatoryPropertyIsNotSet(it,_prop).DetailedMessageIfSet;
				constraints.AddMandatory(bindingName,msg);
			}
			// Domain constraints are added whether or not the mandatory one was.
			_prop.Domain.AddPropertyConstraints(evalContext,thisObj,this,bindingName,constraints);	
		}
		#endregion

		#region ToSql
		public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
		{
			// NVL maps a null enum column to a single space, so a non-key enum property on the
			// Oracle dialect never yields NULL in SQL.
			if(_prop.Domain is VallaraEnum.Domain
				&& !_prop.BelongsToPrimaryKey
				&& sqlEvaluator.CnxInfo.Dialect is VallaraOracleDialect
				)//hack due to bug PRINORA 6.0
				return "NVL("+sqlEvaluator.GetSqlName(_prop)+",' ')";
			// The volatile check comes after the enum case, so a volatile non-key enum on the
			// Oracle dialect still gets the NVL form.
			if(_prop.IsVolatile)
			{
				throw new VallaraException("Cannont convert the volatile property '"+_prop.Name+"'");
			}
			return sqlEvaluator.GetSqlName(_prop);			
		}
		#endregion
	}
}
