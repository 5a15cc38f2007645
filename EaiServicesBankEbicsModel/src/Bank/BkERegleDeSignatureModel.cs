namespace Eai.Services.BankEbics.Model.Bank
{
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

/// <summary>
/// <c>BkERegleDeSignature</c> others
/// </summary>
/// <remarks>
///	<pre>
///	 - Persistence....: EbicsApplication
///	 - Vocation.......: Main
///	 - Generation Date: 2012-06-01 11:15:43 GMT+02:00
/// </pre>
/// </remarks>
[System.Serializable()]
public abstract class BkERegleDeSignatureModel:
	Eai.Services.BankEbics.Model.Main.BkEEbicsTransactableModel,
	Valdera.Kernel.Meta.IVallaraExtendedIndirectionFactory
{
	/// <summary>access for IdService property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty IdServiceProperty;
	/// <summary>access for IdSignataire1 property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty IdSignataire1Property;
	/// <summary>access for Montant property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty MontantProperty;
	/// <summary>access for IdSignataire2 property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty IdSignataire2Property;
	/// <summary>access for Signataire1 property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty Signataire1Property;
	/// <summary>access for ServiceBank property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty ServiceBankProperty;
	/// <summary>access for Signataire2 property</summary>
	public readonly Valdera.Kernel.Meta.VallaraProperty Signataire2Property;
	/// <summary>access for BySignatairePKIndex</summary>
	public readonly Valdera.Kernel.Meta.VallaraIndex BySignataireIndex;

	/// <summary>constructor</summary>
	protected BkERegleDeSignatureModel(Valdera.Kernel.Meta.VallaraBaseWorld world,System.Type type,string name) :
		base(world,type,name,"RegleDeSignature")
	{
		// IdService and IdSignataire1 together form the primary key, so a service can hold only
		// one rule per first signer.
		IdServiceProperty=new Valdera.Kernel.Meta.VallaraProperty(this,"IdService",Valdera.Kernel.Core.VallaraGuid.DefaultDomain,Valdera.Kernel.Meta.VallaraProperty.Flags.Mandatory);
		IdSignataire1Property=new Valdera.Kernel.Meta.VallaraProperty(this,"IdSignataire1",Valdera.Kernel.Core.VallaraGuid.DefaultDomain,Valdera.Kernel.Meta.VallaraProperty.Flags.Mandatory);
		// Montant is held as a string of at most 20 characters with binary comparison, so amounts
		// sort and compare as text, not as numbers: "900" sorts after "1000".
		MontantProperty=new Valdera.Kernel.Meta.VallaraProperty(this,"Montant",Valdera.Kernel.Core.VallaraString.Domain.Make(20, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.Binary,Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.AcceptsNoChars,false,true)	);
		// IdSignataire2 is nullable and not part of the key, so a rule may name a single signer.
		IdSignataire2Property=new Valdera.Kernel.Meta.VallaraProperty(this,"IdSignataire2",Valdera.Kernel.Core.VallaraGuid.NullableDomain);
		// Signataire1 is resolved through the signer primary-key index from IdSignataire1; it
		// shares the key flag because it stands on the same column.
		Signataire1Property=new Valdera.Kernel.Meta.VallaraProperty(this,"Signataire1", new Valdera.Kernel.Meta.VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkESignataire"),"BkESignataire.IdxPrimaryKey(IdSignataire1)",Valdera.Kernel.Meta.VallaraProperty.Flags.Mandatory);
		ServiceBankProperty=new Valdera.Kernel.Meta.VallaraProperty(this,"ServiceBank", new Valdera.Kernel.Meta.VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkEServiceBank"),"BkEServiceBank.IdxPrimaryKey(IdService)",Valdera.Kernel.Meta.VallaraProperty.Flags.Mandatory);
		// Signataire2 is indirect but not a key part, so it may be absent when IdSignataire2 is
		// null.
		Signataire2Property=new Valdera.Kernel.Meta.VallaraProperty(this,"Signataire2", new Valdera.Kernel.Meta.VallaraDomainThunk("Eai.Services.BankEbics.Model.Bank.BkESignataire"),"BkESignataire.IdxPrimaryKey(IdSignataire2)",Valdera.Kernel.Meta.VallaraProperty.Flags.None);
		// BySignataire orders by IdSignataire1 first, then IdService, so lookups by signer do not
		// need the service.
		BySignataireIndex=new Valdera.Kernel.Meta.VallaraIndex(this,"BySignataire",
			new Valdera.Kernel.Meta.VallaraProperty[]{
				IdSignataire1Property,
				IdServiceProperty
			},
			false,
			true,"",
			true);

		// The secondary key adds IdSignataire2 to the primary-key pair, so service plus both
		// signers is unique as well.
		MakeSecondaryKey(new Valdera.Kernel.Meta.VallaraProperty[]{
			IdServiceProperty,
			IdSignataire1Property,
			IdSignataire2Property
		},true);

		// IdSignataire2 is linked to the InstanceId of IBkEEbicsTransactable, so it must hold the
		// instance id of an existing transactable object.
		IdSignataire2Property.PropertyReferences=new Valdera.Kernel.Meta.VallaraPropertyThunk[]{new Valdera.Kernel.Meta.VallaraPropertyThunk(WorldObject,"IBkEEbicsTransactable","InstanceId")};
		// The table name is fixed here; renaming the class does not rename the stored table.
		TableName="BkERegleDeSignature";
		// Runs last, after every property and key exists, so code placed in it can use them all.
		ConstructorUserCode();
	}

	/// <summary>Returns the property instance that makes up the association
	/// between instances of this class and instances of <c>BkESignataire</c>.</summary> 
	/// <param name="reverse">if true, the reverse path is returned; otherwise, if false, the direct path is returned.</param>
	/// <returns>the property instance in the path the reverse argument indicated to return.</returns>
	public VallaraProperty GetIndirectionProperty(bool reverse)
	{
		// The direct path goes to the first signer and the reverse path to the service;
		// Signataire2 is never returned on either path.
		return reverse
			? ServiceBankProperty :
			Signataire1Property;
	}

	/// <summary>Returns the property instances that form the key of the
	/// other side of the associaition between instances of this class and
	///<c>BkESignataire</c>.</summary> 
	/// <param name="reverse">if true, the reverse path is returned; otherwise, if false, the direct path is returned.</param>
	/// <returns>the property instances that form the key of the other class in
	/// the path the reverse argument indicated to return.</returns>
	public VallaraProperty[] GetIndirectionPKProperties(bool reverse)
	{
		// Each path returns the single key column matching the property chosen in
		// GetIndirectionProperty; the two methods must stay in step.
		return (reverse
			? new VallaraProperty[]{IdServiceProperty}
			: new VallaraProperty[]{IdSignataire1Property});
	}

	/// <summary>Creates and returns an empty <c>VallaraList</c> that may be used to hold
	/// instances of <c>BkERegleDeSignature</c>.</summary> 
	public new Valdera.Kernel.Collections.VallaraList<BkERegleDeSignature> NewCollection()
		{
			// The cast holds only because the override below always builds a VallaraList of
			// BkERegleDeSignature.
			return (Valdera.Kernel.Collections.VallaraList<BkERegleDeSignature>)base.NewCollection();
		}

	/// <summary>
	///	Creates a persistent collection on the class
	/// </summary>
	/// <param name="contents">contents of the collection</param>
	/// <param name="sortExpressions">ordering parameters</param>
	/// <param name="sortBits">ordering parameters</param>
	/// <param name="restrictingValues">restricting parameters</param>
	/// <param name="readOnly">read-only option</param>
	/// <returns>persistent collection</returns>
	/// <datecreated> 2008-07-07</datecreated>
	/// <example>
	/// 	Example 1:
	/// 	<code language="C#">
	/// 		class1  collectioninstance = cl as class1.ClassModel.NewCollection(
	/// 			null,
	/// 			new Valdera.Kernel.Expressions.VallaraExpression[]{
	/// 				class1.IntProperty,
	/// 				class1.TimestampProperty,
	/// 				(Valdera.Kernel.Expressions.VallaraReference) null
	/// 			}
	/// 		);
	/// 	</code>
	/// </example>
	public override Valdera.Kernel.Collections.VallaraCollection NewCollection(
		object[] contents,
		Valdera.Kernel.Expressions.VallaraExpression[] sortExpressions,
		int sortBits,
		object[] restrictingValues,
		bool readOnly)
	{
		// Every collection of this class is typed to BkERegleDeSignature; changing the element
		// type breaks the cast in NewCollection.
		return new
			Valdera.Kernel.Collections.VallaraList<BkERegleDeSignature>(
				this,
				contents,
				sortExpressions,
				sortBits,
				restrictingValues,
				readOnly);
	}

	/// <summary>returns default key for common registry</summary>
	/// <returns>default key for registry</returns>
	protected override string GetDefaultRegistrationKey()
	{
		// The key is the full type name of the interface; the registry uses it to find this model.
		return "Eai.Services.BankEbics.Model.Bank.BkERegleDeSignature";
	}

	/// <summary>Returns the resource manager of the user resources for Model.Bank</summary>
	/// <returns>resource manager</returns>
	public override System.Resources.ResourceManager GetResourceManager()
	{
		// Display strings come from the shared resources of Model.Bank, not from a resource file
		// of this class.
		return Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings.ResourceManager;
	}

	private void ConstructorUserCode()
	{
	}
}

}
