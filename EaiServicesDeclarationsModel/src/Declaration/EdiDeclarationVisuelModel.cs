/*
 * Model for the DeclarationVisuel table. Its four properties are a mandatory SBMid of up to 64
 * characters, a nullable IsExpanded flag, a Label of up to 255 characters and a last-modification
 * timestamp. SBMid is the secondary key, the same key that the manager's declarationVisuels
 * collection points at. The NewCollection overloads build lists typed to EdiDeclarationVisuel, and
 * resources come from EdiDeclarationBaseStrings.
 */
using System;
using System.Resources;

using Valdera.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.DateTime;

using Eai.Services.Declarations.Model.Main;


namespace Eai.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Summary description for EdiDeclarationVisuelModel.
	/// </summary>
	[Serializable]
	public abstract class EdiDeclarationVisuelModel : EdiDeclTransactableModel
	{
		#region Misc

		// Properties

		public readonly VallaraProperty SBMidProperty;
		public readonly VallaraProperty IsExpandedProperty;
		public readonly VallaraProperty LabelProperty;
		public readonly VallaraProperty LastModificationStampProperty;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected EdiDeclarationVisuelModel (VallaraBaseWorld world, Type type, string name) : base(world, type, name, "DeclarationVisuel")
		{
			// Properties

			this.SBMidProperty = new VallaraProperty(this, "SBMid", "SBMId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None), VallaraProperty.Flags.Mandatory);

			// The nullable boolean domain lets the flag hold null besides true and false.
			this.IsExpandedProperty = new VallaraProperty(this, "IsExpanded", "IsExpanded", VallaraBoolean.NullableDomain);

			// The limit is 255 characters. The two extra booleans are passed to Make as they
			// stand.
			this.LabelProperty = new VallaraProperty(this, "Label", "Label", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));

			// Unlike SBMid, no external name is passed here.
			this.LastModificationStampProperty = new VallaraProperty(this, "LastModificationStamp", VallaraTimestamp.DefaultDomain);

			// Secondary key

			this.MakeSecondaryKey(new VallaraProperty[] {this.SBMidProperty}, true);

			// Misc

			this.TableName = "DeclarationVisuel";

			// This hook runs last, after the key and table name are in place. Its body here does
			// nothing.
			this.ConstructorUserCode();
		}
		
		/// <summary>
		/// Returns a new collection instance.
		/// </summary>
		public VallaraList<EdiDeclarationVisuel> NewCollection ()
		{
			// The cast holds only because the overload below always builds a VallaraList of
			// EdiDeclarationVisuel.
			return (VallaraList<EdiDeclarationVisuel>) base.NewCollection();
		}

		/// <summary>
		/// Returns a new collection instance.
		/// </summary>
		public override VallaraCollection NewCollection (object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			// All arguments are passed through unchanged, with this model as the list's owner.
			return new VallaraList<EdiDeclarationVisuel>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		protected override string GetDefaultRegistrationKey ()
		{
			// The key is the full name of the entity type, not of this model.
			return typeof(EdiDeclarationVisuel).FullName;
		}

		public override ResourceManager GetResourceManager()
		{
			// The same resource manager is used by the other models in this namespace.
			return EdiDeclarationBaseStrings.ResourceManager;
		}

		private void ConstructorUserCode ()
		{
		}
		#endregion	
	}
}
