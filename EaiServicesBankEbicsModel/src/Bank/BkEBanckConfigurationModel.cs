/*
 * Describes the persisted shape of a bank configuration record: three nullable GUID certificate
 * properties, a table name, a typed collection factory, a registration key and a resource lookup.
 * The constructor passes the external name "BanckConfiguration" to the base model, declares the
 * properties, sets the table name and then runs an empty hook.
 */
namespace Eai.Services.BankEbics.Model.Bank {
  using Eai.Services.BankEbics.Model.Main;
  using Valdera.Kernel.Meta;
  using Valdera.Kernel.Collections;
  using Valdera.Kernel.Core;
  using Valdera.Kernel.Expressions;
  using System;
  using System.Resources;
  
  /// <summary>Model generated from UML model.</summary>
  [Serializable]
  public abstract class BkEBanckConfigurationModel : BkEEbicsTransactableModel {
    
    /// <summary>Initialize an instance of the BkEBanckConfigurationModel model class.</summary>
    protected BkEBanckConfigurationModel(VallaraBaseWorld world, Type type, string name) 
        : base(world, type, name, "BanckConfiguration") {
      // Each certificate slot uses the nullable GUID domain, so a configuration may leave any of
      // the three certificates unset.
      CertificatChifrementE002Property = new VallaraProperty(this, "CertificatChifrementE002", VallaraGuid.NullableDomain);
      CertificatSignatureA005Property = new VallaraProperty(this, "CertificatSignatureA005", VallaraGuid.NullableDomain);
      CertificatAuthentificationX002Property = new VallaraProperty(this, "CertificatAuthentificationX002", VallaraGuid.NullableDomain);
      // Set after the properties are declared; the table name differs from the external name given
      // to the base constructor.
      TableName = "BkEBanckConfiguration";      
      // Runs last, so any code added to the hook sees every property and the table name already
      // set; the hook is empty now.
      ConstructorUserCode();
    }
    
    /// <summary>Return the value of  CertificatChifrementE002Property.</summary>
    public readonly VallaraProperty CertificatChifrementE002Property;
    
    /// <summary>Return the value of  CertificatSignatureA005Property.</summary>
    public readonly VallaraProperty CertificatSignatureA005Property;
    
    /// <summary>Return the value of  CertificatAuthentificationX002Property.</summary>
    public readonly VallaraProperty CertificatAuthentificationX002Property;
    
    /// <summary>Generated methods.</summary>
    public VallaraList<BkEBanckConfiguration> NewCollection() {
      // The cast holds because the overload below always builds a VallaraList of
      // BkEBanckConfiguration.
      return ((VallaraList<BkEBanckConfiguration>)(base.NewCollection()));
    }
    
    /// <summary>
    /// Passes the contents, sort expressions, sort bits, restricting values and read-only flag
    /// straight to a list typed to BkEBanckConfiguration.
    /// </summary>
    public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
      return new VallaraList<BkEBanckConfiguration>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
    }
    
    /// <summary>
    /// Returns the entity class's full namespace-qualified name as the default registration key.
    /// </summary>
    protected override string GetDefaultRegistrationKey() {
      return "Eai.Services.BankEbics.Model.Bank.BkEBanckConfiguration";
    }
    
    /// <summary>
    /// Labels and messages come from the shared BkEBankBaseStrings resources, as in
    /// BkEParamOptionH003Model.
    /// </summary>
    public override ResourceManager GetResourceManager() {
      return BkEBankBaseStrings.ResourceManager;
    }
    private void ConstructorUserCode() {
    }
  }
}
