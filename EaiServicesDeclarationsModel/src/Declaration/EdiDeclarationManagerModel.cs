/*
 * Base model for a manager object. It flags itself as a manager and declares five collection
 * properties. Each property points at another model through that model's IdxSecondaryKey
 * expression. The constructor then calls the abstract InitSubFactories, where a derived class is
 * expected to fill the five sub-model slots through the protected setters. The getters only hand
 * back whatever the derived class stored.
 */
using System;

using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;

using Eai.Services.Declarations.Model.Main;

namespace Eai.Services.Declarations.Model.Declaration
{
	[Serializable]
	public abstract class EdiDeclarationManagerModel : EdiDeclTransactableModel
	{
		#region Misc

		// Sub-factories

		private EdiDeclarationModel _declarationModel;
		private EdiStatusDetailModel _statusDetailModel;
		private EdiAuthorizationModel _authorizationModel;
		private EdiDeclarationVisuelModel _declarationVisuelModel;
		private EdiTvaOgaUsedModel _tvaOgaUsedModel;		

		// Properties

		public readonly VallaraProperty ColDeclarationProperty;
		public readonly VallaraProperty ColStatusDetailProperty;
		public readonly VallaraProperty ColAuthorizationProperty;
		public readonly VallaraProperty ColDeclarationVisuelProperty;
		public readonly VallaraProperty ColTvaOgaUsedProperty;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected EdiDeclarationManagerModel(VallaraBaseWorld world, Type type, string name, string externalName) : base(world, type, name, externalName)
		{
			// The model is flagged as a manager before any collection property is attached to it.
			this.SetIsManager();

			// The last argument names the target model and its IdxSecondaryKey. The status-detail
			// expression below has seven * placeholders, while the other four have one.
			this.ColDeclarationProperty = new VallaraProperty(this, "declarations", VallaraCollection.DefaultDomain, "EdiDeclaration.IdxSecondaryKey(*)");
			this.ColStatusDetailProperty = new VallaraProperty(this, "statusDetails", VallaraCollection.DefaultDomain, "EdiStatusDetail.IdxSecondaryKey(*,*,*,*,*,*,*)");
			this.ColAuthorizationProperty = new VallaraProperty(this, "authorizations", VallaraCollection.DefaultDomain, "EdiAuthorization.IdxSecondaryKey(*)");
			this.ColDeclarationVisuelProperty = new VallaraProperty(this, "declarationVisuels", VallaraCollection.DefaultDomain, "EdiDeclarationVisuel.IdxSecondaryKey(*)");
			this.ColTvaOgaUsedProperty = new VallaraProperty(this, "tvaOgaUseds", VallaraCollection.DefaultDomain, "EdiTvaOgaUsed.IdxSecondaryKey(*)");
			// This runs last, so the five collection properties already exist when derived code
			// executes. The derived constructor body has not run yet, so InitSubFactories must not
			// depend on state set there.
			this.InitSubFactories();
		}
		/// <summary>
		/// Derived classes assign the sub-models here through the protected setters.
		/// </summary>
		protected abstract void InitSubFactories();	

		/// <summary>
		/// This returns null until InitSubFactories, or later derived code, assigns it. The same
		/// holds for the four getters below.
		/// </summary>
		public EdiDeclarationModel DeclarationModel
		{
			get 
			{
				return this._declarationModel;
			}
			protected set 
			{
				this._declarationModel = value;
			}
		}
		public EdiStatusDetailModel StatusDetailModel
		{
			get 
			{
				return this._statusDetailModel;
			}
			protected set 
			{
				this._statusDetailModel = value;
			}
		}
		public EdiAuthorizationModel AuthorizationModel
		{
			get 
			{
				return this._authorizationModel;
			}
			protected set 
			{
				this._authorizationModel = value;
			}
		}
		public EdiDeclarationVisuelModel DeclarationVisuelModel
		{
			get 
			{
				return this._declarationVisuelModel;
			}
			protected set 
			{
				this._declarationVisuelModel = value;
			}
		}
		public EdiTvaOgaUsedModel TvaOgaUsedModel
		{
			get 
			{
				return this._tvaOgaUsedModel;
			}
			protected set 
			{
				this._tvaOgaUsedModel = value;
			}
		}
		#endregion	
	}
}
