/*
 * Declares two abstract model classes that describe stored records, one for logins and one for
 * notification e-mails, on top of EaiShellTransactableModel. Each constructor first builds typed
 * property descriptors with length limits, comparison modes and mandatory flags. It then builds
 * indexes from those descriptor objects, makes SBMId a secondary key and sets the table name, so
 * the properties must exist before the indexes are declared. Typed collections come from the
 * parameterless NewCollection, which forwards to the five-argument override and casts the result.
 */
using Eai.Shell.Kernel;
using Eai.Shell.Model.Main;
using System;
using System.Resources;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Security;

namespace Eai.Shell.Model.Shared
{
	/// <summary>
	/// EaiLoginModel
	/// </summary>
	[Serializable]
	public abstract class EaiLoginModel : EaiShellTransactableModel
	{
		/// <summary>
		/// Property descriptors, each assigned exactly once in the constructor and fixed afterwards
		/// because they are readonly; indexes reuse these same instances.
		/// </summary>
		public readonly VallaraProperty SBMIdProperty;
		public readonly VallaraProperty ServiceNameProperty;
		public readonly VallaraProperty LoginProperty;
		public readonly VallaraProperty DecryptPasswordProperty;
		public readonly VallaraProperty SeedProperty;
		public readonly VallaraProperty ExpirationDateProperty;
		public readonly VallaraProperty KeepPasswordProperty;
		public readonly VallaraProperty PasswordProperty;
		public readonly VallaraProperty UserProperty;
		/// <summary>
		/// Index descriptors built in the constructor from the property fields above, so they can
		/// only be created after those fields are set.
		/// </summary>
		public readonly VallaraIndex IdxServiceNameIndex;
		public readonly VallaraIndex IdxLogin_ServiceNameIndex;

		/// <summary>
		/// ConstructorUserCode
		/// </summary>
		private void ConstructorUserCode ()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="world"></param>
		/// <param name="type"></param>
		/// <param name="name"></param>
		protected
		EaiLoginModel(VallaraBaseWorld world, Type type, string name)
			: base(world, type, name, "Login")
		{
			// Properties
			this.SBMIdProperty = new VallaraProperty(this,"SBMId",VallaraString.Domain.Make(64,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			// ServiceName allows up to 250 characters and is mandatory; it is the only property in
			// IdxServiceName and the second key column of IdxLogin_ServiceName.
			this.ServiceNameProperty = new VallaraProperty(this,"ServiceName",VallaraString.Domain.Make(250,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			this.LoginProperty = new VallaraProperty(this,"Login",VallaraString.Domain.Make(80,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			// DecryptPassword differs from its neighbours: it is created with Flags.None, so it is
			// not mandatory, and the next line also marks it with SetIsResult.
			this.DecryptPasswordProperty = new VallaraProperty(this,"DecryptPassword",VallaraString.Domain.Make(80,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.None);
			this.DecryptPasswordProperty.SetIsResult();
			this.SeedProperty = new VallaraProperty(this,"Seed",VallaraString.Domain.Make(150,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			// ExpirationDate passes no flags argument, so unlike the other properties here it is
			// not declared Mandatory.
			this.ExpirationDateProperty = new VallaraProperty(this,"ExpirationDate",VallaraDate.DefaultDomain);
			this.KeepPasswordProperty = new VallaraProperty(this,"KeepPassword",VallaraBoolean.DefaultDomain,VallaraProperty.Flags.Mandatory);
			this.PasswordProperty = new VallaraProperty(this,"Password",VallaraString.Domain.Make(80,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			// User uses CmpEnum.Lex comparison, while the other string properties of this model
			// use CmpEnum.Case.
			this.UserProperty = new VallaraProperty(this,"User",VallaraString.Domain.Make(255,VallaraString.Domain.CmpEnum.Lex,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);

			// Indexes
			this.IdxServiceNameIndex = new VallaraIndex(this,"IdxServiceName",new VallaraProperty[]{this.ServiceNameProperty},true,true,@"",true);
			// Composite index over four columns in the order Login, ServiceName, KeepPassword,
			// User; its first boolean argument is false, whereas IdxServiceName passes true.
			this.IdxLogin_ServiceNameIndex = new VallaraIndex(this,"IdxLogin_ServiceName",new VallaraProperty[]{this.LoginProperty,this.ServiceNameProperty,this.KeepPasswordProperty,this.UserProperty},false,true,@"",true);
			// SBMId becomes the secondary key after all properties and indexes are built.
			MakeSecondaryKey(new VallaraProperty[]{SBMIdProperty},true);
			// Names the storage table for this model.
			TableName = "EaiLogin";

			// __CTOR_USER_CODE
			ConstructorUserCode();
		}

		/// <summary>
		/// NewCollection
		/// </summary>
		public new VallaraList<EaiLogin> NewCollection ()
		{
			// Calls the five-argument overload with no contents, no sort expressions, zero sort
			// bits, no restricting values and readOnly false. The cast succeeds because that
			// overload returns a VallaraList<EaiLogin>; a subclass override returning any other
			// collection type would make it throw InvalidCastException.
			return (VallaraList<EaiLogin>)NewCollection(null, null, 0, null, false);
		}

		/// <summary>
		/// NewCollection
		/// </summary>
		/// <param name="contents"></param>
		/// <param name="sortExpressions"></param>
		/// <param name="sortBits"></param>
		/// <param name="restrictingValues"></param>
		/// <param name="readOnly"></param>
		public override VallaraCollection
		NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			// Forwards every argument unchanged to the typed list constructor, passing this model
			// as the list's owner.
			return (new VallaraList<EaiLogin>(this,contents,sortExpressions,sortBits,restrictingValues,readOnly));
		}

		/// <summary>
		/// GetDefaultRegistrationKey
		/// </summary>
		protected override string GetDefaultRegistrationKey ()
		{
			// Returns a fixed key naming the concrete EaiLogin type in the same namespace.
			return (@"Eai.Shell.Model.Shared.EaiLogin");
		}

		/// <summary>
		/// GetResourceManager
		/// </summary>
		public override ResourceManager GetResourceManager ()
		{
			// Both models in this file return the same shared string resources.
			return (Eai.Shell.Model.Shared.EaiSharedBaseStrings.ResourceManager);
		}
	}

	/// <summary>
	/// EaiNotificationEMailModel
	/// </summary>
	[Serializable]
	public abstract class EaiNotificationEMailModel : EaiShellTransactableModel
	{
		/// <summary>
		/// Readonly property descriptors for the notification e-mail record, assigned once in the
		/// constructor.
		/// </summary>
		public readonly VallaraProperty SBMIdProperty;
		public readonly VallaraProperty EMailProperty;
		public readonly VallaraProperty TypeProperty;
		public readonly VallaraProperty PersistentProperty;
		public readonly VallaraProperty IdentifiantRattachementProperty;
		/// <summary>
		/// Index descriptors built from the property fields above.
		/// </summary>
		public readonly VallaraIndex IdxEmail_TypeIndex;
		public readonly VallaraIndex IdxTypeIndex;

		/// <summary>
		/// ConstructorUserCode
		/// </summary>
		private void ConstructorUserCode ()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="world"></param>
		/// <param name="type"></param>
		/// <param name="name"></param>
		protected
		EaiNotificationEMailModel(VallaraBaseWorld world, Type type, string name)
			: base(world, type, name, "NotificationEMail")
		{
			// Properties
			this.SBMIdProperty = new VallaraProperty(this,"SBMId",VallaraString.Domain.Make(64,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			this.EMailProperty = new VallaraProperty(this,"EMail",VallaraString.Domain.Make(100,VallaraString.Domain.CmpEnum.Case,VallaraString.Domain.CharConstraintEnum.Any),VallaraProperty.Flags.Mandatory);
			// The Type property takes its domain from the ServiceTypeEnum type instead of a string
			// domain.
			this.TypeProperty = new VallaraProperty(this,"Type",VallaraDomain.ForType(typeof(Eai.Shell.Kernel.ServiceTypeEnum)),VallaraProperty.Flags.Mandatory);
			this.PersistentProperty = new VallaraProperty(this,"Persistent",VallaraBoolean.DefaultDomain,VallaraProperty.Flags.Mandatory);
			// No flags argument is passed, so IdentifiantRattachement is the only optional
			// property of this model; it uses CmpEnum.Lex with a 50-character limit.
			this.IdentifiantRattachementProperty = new VallaraProperty(this,"IdentifiantRattachement",VallaraString.Domain.Make(50,VallaraString.Domain.CmpEnum.Lex,VallaraString.Domain.CharConstraintEnum.Any,false,true));

			// Indexes
			this.IdxEmail_TypeIndex = new VallaraIndex(this,"IdxEmail_Type",new VallaraProperty[]{this.EMailProperty,this.TypeProperty},false,true,@"",true);
			// Single-column index on Type; both indexes of this model pass false as their first
			// boolean argument.
			this.IdxTypeIndex = new VallaraIndex(this,"IdxType",new VallaraProperty[]{this.TypeProperty},false,true,@"",true);
			// SBMId is the secondary key here too, declared after the indexes.
			MakeSecondaryKey(new VallaraProperty[]{SBMIdProperty},true);
			// Storage table name for this model, set after keys and indexes.
			TableName = "EdiNotificationEMail";

			// __CTOR_USER_CODE
			ConstructorUserCode();
		}

		/// <summary>
		/// NewCollection
		/// </summary>
		public new VallaraList<EaiNotificationEMail> NewCollection ()
		{
			// Same forwarding as the login model: default arguments, then a cast that depends on
			// the override below returning a VallaraList<EaiNotificationEMail>.
			return (VallaraList<EaiNotificationEMail>)NewCollection(null, null, 0, null, false);
		}

		/// <summary>
		/// NewCollection
		/// </summary>
		/// <param name="contents"></param>
		/// <param name="sortExpressions"></param>
		/// <param name="sortBits"></param>
		/// <param name="restrictingValues"></param>
		/// <param name="readOnly"></param>
		public override VallaraCollection
		NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
		{
			// Builds the typed list with this model as owner and the given arguments unchanged.
			return (new VallaraList<EaiNotificationEMail>(this,contents,sortExpressions,sortBits,restrictingValues,readOnly));
		}

		/// <summary>
		/// GetDefaultRegistrationKey
		/// </summary>
		protected override string GetDefaultRegistrationKey ()
		{
			// Fixed key naming the concrete EaiNotificationEMail type.
			return (@"Eai.Shell.Model.Shared.EaiNotificationEMail");
		}

		/// <summary>
		/// GetResourceManager
		/// </summary>
		public override ResourceManager GetResourceManager ()
		{
			// Same shared resource manager as the login model above.
			return (Eai.Shell.Model.Shared.EaiSharedBaseStrings.ResourceManager);
		}
	}
}
