/*
 * Stands for one property read through a given factory, and is meant only for turning expressions
 * into SQL: ToSql asks the evaluator for the property's SQL name under that factory, while direct
 * evaluation throws.
 */
namespace Valdera.Kernel.Expressions
{
	internal sealed class PrinoraSqlTableAliasExpression : VallaraExpression
	{
		private readonly Meta.VallaraProperty _property;
		private readonly Meta.VallaraBaseObject.Factory _factory;

		internal PrinoraSqlTableAliasExpression(Meta.VallaraBaseObject.Factory factory, Meta.VallaraProperty property)
		{
			_property = property;
			_factory = factory;
		}

		protected internal override object GetValue(Meta.PrinoraContext context, object thisObj)
		{
			// Evaluating in memory always fails here, so this expression works only through ToSql.
			throw new Core.VallaraException("Invalid call");
		}

		public override Meta.VallaraDomain Domain
		{
			get { return _property.RawDomain; }
		}
		
		internal Meta.VallaraBaseObject.Factory Factory
		{
			get { return _factory; }
		}
		
		public override Meta.VallaraDomain ThisDomain
		{
			get { return null; }
		}

		public override string Format(bool exact)
		{
			return _factory.Name + "." + _property.Name;
		}

		protected internal override bool IsNullConstant
		{
			get { return false; }
		}

		public override object ConstantValue
		{
			get { return null; }
		}

		public override string ToSql(PrinoraSqlEvaluator sqlEvaluator)
		{
			// The factory goes along with the property so the evaluator can resolve the name
			// against that factory.
			return sqlEvaluator.GetSqlName(_property, _factory);
		}
	}
}
