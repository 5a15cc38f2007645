/*
 * Defines the persisted shape of an H003 option parameter. It has a mandatory name and order, an
 * optional string value, three mandatory enum-typed fields, and two nullable GUIDs that link the
 * parameter to a bank and to a bank service. The constructor first declares the plain properties,
 * then the two reference properties and indexes built on those GUIDs. After that it ties each GUID
 * to the InstanceId of IBkEEbicsTransactable and sets the table name. The rest supplies the typed
 * collection factory, registration key and shared resource strings, as BkEBanckConfigurationModel
 * does.
 */
namespace Eai.Services.BankEbics.Model.Bank {
  using Eai.Services.BankEbics.Model.Main;
  using Valdera.Kernel.Meta;
  using Valdera.Kernel.Collections;
  using Valdera.Kernel.Core;
  using static Valdera.Kernel.Domains.VallaraCSharpEnum;
  using Valdera.Kernel.Expressions;
  using System;
  using System.Resources;
  
  /// <summary>Model generated from UML model.</summary>
  [Serializable]
  public abstract class BkEParamOptionH003Model : BkEEbicsTransactableModel {
    
    /// <summary>Initialize an instance of the BkEParamOptionH003Model model class.</summary>
    protected BkEParamOptionH003Model(VallaraBaseWorld world, Type type, string name) 
        : base(world, type, name, "ParamOptionH003") {
      // Nom is mandatory and limited to 255 characters with default comparison and character
      // rules.
      NomProperty = new VallaraProperty(this, "Nom", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Default, VallaraString.Domain.CharConstraintDefault), VallaraProperty.Flags.Mandatory);
      // Valeur has the same 255-character limit but no Mandatory flag, so a parameter may exist
      // without a value.
      ValeurProperty = new VallaraProperty(this, "Valeur", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Default, VallaraString.Domain.CharConstraintDefault, false, true));
      // Ordre is a mandatory 32-bit integer.
      OrdreProperty = new VallaraProperty(this, "Ordre", VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);
      // TypeDonnee, TypeInstanceExtern and StockageDonnee are each restricted to the members of
      // their own enum type, and all three are mandatory.
      TypeDonneeProperty = new VallaraProperty(this, "TypeDonnee", Domain.MakeDomain(typeof(BkETypeParamOptionH003Valeur), false), VallaraProperty.Flags.Mandatory);
      // InstanceIdExternBank uses the nullable GUID domain, like InstanceIdExternService, so a
      // parameter can be tied to a bank, a service, both or neither.
      InstanceIdExternBankProperty = new VallaraProperty(this, "InstanceIdExternBank", VallaraGuid.NullableDomain);
      TypeInstanceExternProperty = new VallaraProperty(this, "TypeInstanceExtern", Domain.MakeDomain(typeof(BkETypeParamOptionH003Relation), false), VallaraProperty.Flags.Mandatory);
      StockageDonneeProperty = new VallaraProperty(this, "StockageDonnee", Domain.MakeDomain(typeof(BkETypeParamOptionH003Reference), false), VallaraProperty.Flags.Mandatory);
      InstanceIdExternServiceProperty = new VallaraProperty(this, "InstanceIdExternService", VallaraGuid.NullableDomain);
      // The bank reference is found by looking up BkEBankEbics by primary key with the value of
      // InstanceIdExternBank, so it depends on that GUID being set.
      BankProperty = new VallaraProperty(this, "Bank", VallaraBaseObject.DefaultDomain, "BkEBankEbics.IdxPrimaryKey(InstanceIdExternBank)");
      // The service reference is found the same way, through BkEServiceBank's primary key, using
      // InstanceIdExternService.
      ServiceBankProperty = new VallaraProperty(this, "ServiceBank", VallaraBaseObject.DefaultDomain, "BkEServiceBank.IdxPrimaryKey(InstanceIdExternService)");
      // Each index covers one foreign-key GUID, so parameters can be looked up by bank or by
      // service separately.
      ParamH003VersBankIndex = new VallaraIndex(this, "ParamH003VersBank", new VallaraProperty[] {
                  InstanceIdExternBankProperty}, false, true, "", true);
      ParamH003VersServiceIndex = new VallaraIndex(this, "ParamH003VersService", new VallaraProperty[] {
                  InstanceIdExternServiceProperty}, false, true, "", true);
      // Declares that both GUID columns refer to the InstanceId property of IBkEEbicsTransactable
      // in this world.
      InstanceIdExternBankProperty.PropertyReferences = new VallaraPropertyThunk[] {
              new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId")};
      InstanceIdExternServiceProperty.PropertyReferences = new VallaraPropertyThunk[] {
              new VallaraPropertyThunk(WorldObject, "IBkEEbicsTransactable", "InstanceId")};
      TableName = "BkEParamOptionH003";      
      // Runs after every property, index and reference is set up; the hook is empty now.
      ConstructorUserCode();
    }
    
    /// <summary>Return the value of  NomProperty.</summary>
    public readonly VallaraProperty NomProperty;
    
    /// <summary>Return the value of  ValeurProperty.</summary>
    public readonly VallaraProperty ValeurProperty;
    
    /// <summary>Return the value of  OrdreProperty.</summary>
    public readonly VallaraProperty OrdreProperty;
    
    /// <summary>Return the value of  TypeDonneeProperty.</summary>
    public readonly VallaraProperty TypeDonneeProperty;
    
    /// <summary>Return the value of  InstanceIdExternBankProperty.</summary>
    public readonly VallaraProperty InstanceIdExternBankProperty;
    
    /// <summary>Return the value of  TypeInstanceExternProperty.</summary>
    public readonly VallaraProperty TypeInstanceExternProperty;
    
    /// <summary>Return the value of  StockageDonneeProperty.</summary>
    public readonly VallaraProperty StockageDonneeProperty;
    
    /// <summary>Return the value of  InstanceIdExternServiceProperty.</summary>
    public readonly VallaraProperty InstanceIdExternServiceProperty;
    
    /// <summary>Return the value of  BankProperty.</summary>
    public readonly VallaraProperty BankProperty;
    
    /// <summary>Return the value of  ServiceBankProperty.</summary>
    public readonly VallaraProperty ServiceBankProperty;
    
    /// <summary>Return the value of ParamH003VersBankIndex.</summary>
    public readonly VallaraIndex ParamH003VersBankIndex;
    
    /// <summary>Return the value of ParamH003VersServiceIndex.</summary>
    public readonly VallaraIndex ParamH003VersServiceIndex;
    
    /// <summary>Generated methods.</summary>
    public VallaraList<BkEParamOptionH003> NewCollection() {
      // The cast holds because the override below always returns a VallaraList of BkEParamOptionH003.
      return ((VallaraList<BkEParamOptionH003>)(base.NewCollection()));
    }
    
    /// <summary>
    /// Builds a list typed to BkEParamOptionH003 from the given contents, sorting and restriction
    /// arguments.
    /// </summary>
    public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
      return new VallaraList<BkEParamOptionH003>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
    }
    
    /// <summary>
    /// Returns the entity class's full namespace-qualified name as the default registration key.
    /// </summary>
    protected override string GetDefaultRegistrationKey() {
      return "Eai.Services.BankEbics.Model.Bank.BkEParamOptionH003";
    }
    
    /// <summary>
    /// Uses the same BkEBankBaseStrings resources as the other bank models.
    /// </summary>
    public override ResourceManager GetResourceManager() {
      return BkEBankBaseStrings.ResourceManager;
    }
    private void ConstructorUserCode() {
    }
  }
}
