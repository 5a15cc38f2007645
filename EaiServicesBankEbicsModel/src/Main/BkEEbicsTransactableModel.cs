using System;
using Valdera.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;

namespace Eai.Services.BankEbics.Model.Main
{
	/// <summary>dans l'espace de nommage Eai.Services.BankEbics.Model.Main<br></br>
	/// Cette classe est la classe de base de table, les tables doivent heriter de cette classe afin de faire partie des tables transactable de type standard.
	/// </summary>
	[Serializable]
	public abstract  class BkEEbicsTransactableModel : VallaraBaseObject.Factory
	{
		#region Properties
		#region Standard Properties.
		public readonly VallaraProperty InstanceIdProperty;
		#endregion
		#endregion
		#region Constructors
		/// <summary>
		/// Constructor constructor for abstract relation.
		/// </summary>
		/// <param name="world">Class loaded in this world.</param>
		/// <param name="type">Type of mapped .Net class.</param>
		/// <param name="name">Name of this class.</param>
		/// <param name="externalName">The external name for this object.</param>
		protected BkEEbicsTransactableModel(VallaraBaseWorld world, Type type, string name, string externalName)
						  : base(world, type, name)
		{
			ExternalName = externalName;
			// InstanceId is mandatory and GUID-typed. Every transactable table inherits it as its
			// identity column, so subclasses must not declare their own key property.
			InstanceIdProperty = new VallaraProperty(this, "InstanceId", VallaraGuid.DefaultDomain, VallaraProperty.Flags.Mandatory);
			{
				var instIdIdx = new VallaraProperty[1];
				instIdIdx[0] = InstanceIdProperty;
				// The primary key index holds InstanceId alone. Relation paths such as
				// "BkECertificatX509.IdxPrimaryKey(...)" in derived models resolve against this
				// index name, so renaming it breaks them.
				MakePrimaryKey("IdxPrimaryKey", instIdIdx, "");
			}
			// Set after the key is built, so the GUID InstanceId serves as the primary key.
			UseGuidAsPK = true;
			ConstructorUserCode();
		}
		private void ConstructorUserCode()
		{
		}
		#endregion
	}
}
