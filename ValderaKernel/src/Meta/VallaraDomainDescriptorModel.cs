/*
 * Describes how domain descriptor objects are stored. The constructor declares Id, DomainType,
 * Name and Options properties, a ByName index over Name, the backing table, a sequence on Id and a
 * primary key on Id. The collection overrides make new collections typed as
 * VallaraList<IVallaraDomainDescriptor>.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;

namespace Valdera.Kernel.Meta
{
	[Serializable]
	abstract public class VallaraDomainDescriptorModel : VallaraBaseObject.Factory, IPrinoraSystemFactory
	{
		internal readonly VallaraProperty IdProperty;
		internal readonly VallaraProperty DomainTypeProperty;
		internal readonly VallaraProperty NameProperty;
		internal readonly VallaraProperty OptionsProperty;

		internal readonly VallaraIndex ByNameIndex;
		
		internal VallaraDomainDescriptorModel(VallaraBaseWorld world)
			: base(world, typeof(VallaraDomainDescriptorObject), "IVallaraDomainDescriptor")
		{
			IdProperty = new VallaraProperty(this, "Id", VallaraInteger.Int64Domain);
			// The enum domain is built from DomainTypeEnum, which is nested in the same object
			// class passed to the base constructor.
			DomainTypeProperty = new VallaraProperty(this, "DomainType", VallaraCSharpEnum.Domain.MakeDomain(typeof(VallaraDomainDescriptorObject.DomainTypeEnum), false));
			NameProperty = new VallaraProperty(this, "Name", VallaraString.Domain.Make(30, true));
			OptionsProperty = new VallaraProperty(this, "Options", VallaraString.Domain.Make(100, VallaraString.Domain.CmpEnum.CmpUpper, VallaraString.Domain.CharConstraintEnum.None, false, true));

			ByNameIndex = new VallaraIndex(this, "ByName", new VallaraProperty[] { NameProperty }, true, true, "");

			// Must be assigned before SetSequence, which is passed TableName.
			TableName = "VallaraPolymorphicDomain";

			SetSequence(TableName, IdProperty);
			MakePrimaryKey("IdxPrimaryKey", new VallaraProperty[] { IdProperty });
		}

		public new VallaraList<IVallaraDomainDescriptor> NewCollection()
		{
			// Hides the base method to return the typed list; the cast holds because the override
			// below always builds a VallaraList<IVallaraDomainDescriptor>.
			return (VallaraList<IVallaraDomainDescriptor>)base.NewCollection();
		}

		public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			// Passes every argument straight to the list constructor, with this model as the
			// list's factory.
			return new VallaraList<IVallaraDomainDescriptor>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}
	}
}
