/*
 * Model for the TvaOgaUsed table, with ten optional string properties of bounded length. SBMId
 * defaults to the text of Guid.Empty and serves as the secondary key, the one the manager's
 * tvaOgaUseds collection points at. A separate RefClient index covers SirenClient. The
 * NewCollection overloads produce lists typed to EdiTvaOgaUsed, and messages come from the shared
 * EdiDeclarationBaseStrings resources.
 */
using System;
using System.Resources;

using Valdera.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

using Eai.Services.Declarations.Model.Main;

namespace Eai.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Summary description for EdiTvaOgaUsedModel.
	/// </summary>
	[Serializable]
	public abstract class EdiTvaOgaUsedModel : EdiDeclTransactableModel
	{
		#region Misc

		// Properties

		public readonly VallaraProperty CodePostalProperty;
		/// <summary>
		/// Each property below only records its name and string domain. No external column name is
		/// passed, unlike DeclarationVisuel's SBMid.
		/// </summary>
		public readonly VallaraProperty NomProperty;
		public readonly VallaraProperty NumeroOgaProperty;
		public readonly VallaraProperty NumeroVoieProperty;
		public readonly VallaraProperty ReferenceInterneProperty;
		public readonly VallaraProperty SirenClientProperty;
		public readonly VallaraProperty SirenOgaProperty;
		public readonly VallaraProperty VilleProperty;
		public readonly VallaraProperty VoieProperty;
		public readonly VallaraProperty SBMIdProperty;

		// Indexes

		public readonly VallaraIndex RefClientIndex;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected EdiTvaOgaUsedModel (VallaraBaseWorld world, Type type, string name) : base(world, type, name, "TvaOgaUsed")
		{
			// Properties

			this.CodePostalProperty = new VallaraProperty(this, "CodePostal", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.NomProperty = new VallaraProperty(this, "Nom", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			// At 6 characters, NumeroOga is the narrowest field here. NumeroVoie allows 10, and
			// the SIREN and reference fields allow 35.
			this.NumeroOgaProperty = new VallaraProperty(this, "NumeroOga", VallaraString.Domain.Make(6, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.NumeroVoieProperty = new VallaraProperty(this, "NumeroVoie", VallaraString.Domain.Make(10, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.ReferenceInterneProperty = new VallaraProperty(this, "ReferenceInterne", VallaraString.Domain.Make(35, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.SirenClientProperty = new VallaraProperty(this, "SirenClient", VallaraString.Domain.Make(35, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.SirenOgaProperty = new VallaraProperty(this, "SirenOga", VallaraString.Domain.Make(35, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.VilleProperty = new VallaraProperty(this, "Ville", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			this.VoieProperty = new VallaraProperty(this, "Voie", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			// The 64-character limit matches DeclarationVisuel's SBMid, but unlike that property
			// this one is not flagged Mandatory.
			this.SBMIdProperty = new VallaraProperty(this, "SBMId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Length, VallaraString.Domain.CharConstraintEnum.None, false, true));
			// The default is the text of an empty Guid, which at 36 characters fits within the
			// 64-character domain.
			this.SBMIdProperty.DefaultValue = Guid.Empty.ToString();

			// Indexes

			this.RefClientIndex = new VallaraIndex(this, "RefClient", new VallaraProperty[] {this.SirenClientProperty}, true, true, "", true);

			// Secondary key

			this.MakeSecondaryKey(new VallaraProperty[] {this.SBMIdProperty}, true);

			// Misc

			this.TableName = "TvaOgaUsed";

			// This hook runs after the key, index and table name are set. Its body here does
			// nothing.
			this.ConstructorUserCode();
		}
		
		/// <summary>
		/// Returns a new collection instance.
		/// </summary>
		public VallaraList<EdiTvaOgaUsed> NewCollection ()
		{
			// The cast holds only because the override below always builds a VallaraList of
			// EdiTvaOgaUsed.
			return (VallaraList<EdiTvaOgaUsed>) base.NewCollection();
		}

		/// <summary>
		/// Returns a new collection instance.
		/// </summary>
		public override VallaraCollection NewCollection (object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			// All arguments are forwarded unchanged, with this model as the list's owner.
			return new VallaraList<EdiTvaOgaUsed>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
		}

		protected override string GetDefaultRegistrationKey ()
		{
			// The key is the full name of the entity type EdiTvaOgaUsed, not of this model.
			return typeof(EdiTvaOgaUsed).FullName;
		}

		public override ResourceManager GetResourceManager()
		{
			// This is shared with the other declaration models.
			return EdiDeclarationBaseStrings.ResourceManager;
		}

		private void ConstructorUserCode ()
		{
		}
		#endregion	
	}
}
