/*
 * Manager model for the bank package, holding fifteen collection properties and fifteen matching
 * sub-model slots. The constructor flags the instance as a manager and creates each collection
 * property on the default collection domain, tied to an index expression on its entity. It then
 * calls the abstract InitSubFactories so that a derived class can build the sub-models. The
 * sub-model slots have public getters and protected setters, so only this class and its subclasses
 * can fill them. Nothing in this class assigns a slot, so callers must expect null until a
 * subclass does.
 */
namespace Eai.Services.BankEbics.Model.Bank {
  using Eai.Services.BankEbics.Model.Main;
  using Valdera.Kernel.Meta;
  using Valdera.Kernel.Collections;
  using Valdera.Kernel.Expressions;
  using System;
  using System.Resources;
  
  /// <summary>Model generated from UML model.</summary>
  [Serializable]
  public abstract class BkEBankManagerModel : BkEEbicsTransactableModel {
    
    /// <summary>Initialize an instance of the BkEBankManagerModel model class.</summary>
    protected BkEBankManagerModel(VallaraBaseWorld world, Type type, string name, string externalName) 
        : base(world, type, name, externalName) {
      // Flags this model as a manager before any collection property is created against this
      // instance.
      SetIsManager();                                                                                        
      // Each collection property gets a lowercase plural name, used as it stands (for example
      // bankEbicss), and an index expression on the target entity; entities reached by primary key
      // use IdxPrimaryKey(*).
      ColBankEbicsProperty = new VallaraProperty(this, "bankEbicss", VallaraCollection.DefaultDomain, "BkEBankEbics.IdxPrimaryKey(*)");
      ColServiceBankProperty = new VallaraProperty(this, "serviceBanks", VallaraCollection.DefaultDomain, "BkEServiceBank.IdxPrimaryKey(*)");
      ColCertificatX509Property = new VallaraProperty(this, "certificatX509s", VallaraCollection.DefaultDomain, "BkECertificatX509.IdxPrimaryKey(*)");
      ColHistoriqueConnexionProperty = new VallaraProperty(this, "historiqueConnexions", VallaraCollection.DefaultDomain, "BkEHistoriqueConnexion.IdxPrimaryKey(*)");
      ColSessionProperty = new VallaraProperty(this, "sessions", VallaraCollection.DefaultDomain, "BkESession.IdxPrimaryKey(*)");
      ColSessionServiceProperty = new VallaraProperty(this, "sessionServices", VallaraCollection.DefaultDomain, "BkESessionService.IdxPrimaryKey(*)");
      ColTypeFichierProperty = new VallaraProperty(this, "typeFichiers", VallaraCollection.DefaultDomain, "BkETypeFichier.IdxPrimaryKey(*)");
      ColBankVisuelProperty = new VallaraProperty(this, "bankVisuels", VallaraCollection.DefaultDomain, "BkEBankVisuel.IdxPrimaryKey(*)");
      ColSauvegardeProperty = new VallaraProperty(this, "sauvegardes", VallaraCollection.DefaultDomain, "BkESauvegarde.IdxPrimaryKey(*)");
      ColBanckConfigurationProperty = new VallaraProperty(this, "banckConfigurations", VallaraCollection.DefaultDomain, "BkEBanckConfiguration.IdxPrimaryKey(*)");
      ColParamOptionH003Property = new VallaraProperty(this, "paramOptionH003s", VallaraCollection.DefaultDomain, "BkEParamOptionH003.IdxPrimaryKey(*)");
      ColSignatureProperty = new VallaraProperty(this, "signatures", VallaraCollection.DefaultDomain, "BkESignature.IdxPrimaryKey(*)");
      ColSignataireProperty = new VallaraProperty(this, "signataires", VallaraCollection.DefaultDomain, "BkESignataire.IdxPrimaryKey(*)");
      // The link entity is reached through a two-argument IdxSecondaryKey instead of a primary key
      // index.
      ColBankEbicsToSignataireLinkProperty = new VallaraProperty(this, "bankEbicsToSignataireLinks", VallaraCollection.DefaultDomain, "BkEBankEbicsToSignataireLink.IdxSecondaryKey(*,*)");
      // Signature rules use a three-argument IdxSecondaryKey, the only three-argument index
      // expression in this constructor.
      ColRegleDeSignatureProperty = new VallaraProperty(this, "regleDeSignatures", VallaraCollection.DefaultDomain, "BkERegleDeSignature.IdxSecondaryKey(*,*,*)");
      // Called last, once every collection property exists. Because an abstract method called from
      // a base constructor runs before the derived constructor body, the override must not rely on
      // fields set in that body.
      InitSubFactories();                         
    }
    
    /// <summary>Return the value of ColBankEbicsProperty.</summary>
    public readonly VallaraProperty ColBankEbicsProperty;
    
    /// <summary>
    /// Sub-model paired with ColBankEbicsProperty. It stays null until a derived class sets it
    /// through the protected setter.
    /// </summary>
    public BkEBankEbicsModel BankEbicsModel {
      get {
        return _bankEbicsModel;
      }
      protected set {
        _bankEbicsModel = value;
      }
    }
    
    /// <summary>Return the value of ColServiceBankProperty.</summary>
    public readonly VallaraProperty ColServiceBankProperty;
    
    /// <summary>
    /// Sub-model for service banks, paired with ColServiceBankProperty; this class never assigns
    /// it.
    /// </summary>
    public BkEServiceBankModel ServiceBankModel {
      get {
        return _serviceBankModel;
      }
      protected set {
        _serviceBankModel = value;
      }
    }
    
    /// <summary>Return the value of ColCertificatX509Property.</summary>
    public readonly VallaraProperty ColCertificatX509Property;
    
    /// <summary>
    /// X.509 certificate sub-model, paired with ColCertificatX509Property; reads null until a
    /// subclass sets it.
    /// </summary>
    public BkECertificatX509Model CertificatX509Model {
      get {
        return _certificatX509Model;
      }
      protected set {
        _certificatX509Model = value;
      }
    }
    
    /// <summary>Return the value of ColHistoriqueConnexionProperty.</summary>
    public readonly VallaraProperty ColHistoriqueConnexionProperty;
    
    /// <summary>
    /// Sub-model behind ColHistoriqueConnexionProperty; only this class and its subclasses can
    /// replace it.
    /// </summary>
    public BkEHistoriqueConnexionModel HistoriqueConnexionModel {
      get {
        return _historiqueConnexionModel;
      }
      protected set {
        _historiqueConnexionModel = value;
      }
    }
    
    /// <summary>Return the value of ColSessionProperty.</summary>
    public readonly VallaraProperty ColSessionProperty;
    
    /// <summary>
    /// Session sub-model, paired with ColSessionProperty; null unless a subclass assigns it.
    /// </summary>
    public BkESessionModel SessionModel {
      get {
        return _sessionModel;
      }
      protected set {
        _sessionModel = value;
      }
    }
    
    /// <summary>Return the value of ColSessionServiceProperty.</summary>
    public readonly VallaraProperty ColSessionServiceProperty;
    
    /// <summary>
    /// Sub-model behind ColSessionServiceProperty; this class has no code that assigns it.
    /// </summary>
    public BkESessionServiceModel SessionServiceModel {
      get {
        return _sessionServiceModel;
      }
      protected set {
        _sessionServiceModel = value;
      }
    }
    
    /// <summary>Return the value of ColTypeFichierProperty.</summary>
    public readonly VallaraProperty ColTypeFichierProperty;
    
    /// <summary>
    /// Sub-model for file types, paired with ColTypeFichierProperty; reads null until a subclass
    /// sets it.
    /// </summary>
    public BkETypeFichierModel TypeFichierModel {
      get {
        return _typeFichierModel;
      }
      protected set {
        _typeFichierModel = value;
      }
    }
    
    /// <summary>Return the value of ColBankVisuelProperty.</summary>
    public readonly VallaraProperty ColBankVisuelProperty;
    
    /// <summary>
    /// Sub-model behind ColBankVisuelProperty; it can only be set through the protected setter.
    /// </summary>
    public BkEBankVisuelModel BankVisuelModel {
      get {
        return _bankVisuelModel;
      }
      protected set {
        _bankVisuelModel = value;
      }
    }
    
    /// <summary>Return the value of ColSauvegardeProperty.</summary>
    public readonly VallaraProperty ColSauvegardeProperty;
    
    /// <summary>
    /// Sub-model behind ColSauvegardeProperty; null until a derived class assigns it.
    /// </summary>
    public BkESauvegardeModel SauvegardeModel {
      get {
        return _sauvegardeModel;
      }
      protected set {
        _sauvegardeModel = value;
      }
    }
    
    /// <summary>Return the value of ColBanckConfigurationProperty.</summary>
    public readonly VallaraProperty ColBanckConfigurationProperty;
    
    /// <summary>
    /// BkEBanckConfigurationModel is abstract, so any value stored here is an instance of a
    /// concrete subclass, or null.
    /// </summary>
    public BkEBanckConfigurationModel BanckConfigurationModel {
      get {
        return _banckConfigurationModel;
      }
      protected set {
        _banckConfigurationModel = value;
      }
    }
    
    /// <summary>Return the value of ColParamOptionH003Property.</summary>
    public readonly VallaraProperty ColParamOptionH003Property;
    
    /// <summary>
    /// Holds the abstract BkEParamOptionH003Model type, so a subclass has to supply a concrete
    /// model for this slot.
    /// </summary>
    public BkEParamOptionH003Model ParamOptionH003Model {
      get {
        return _paramOptionH003Model;
      }
      protected set {
        _paramOptionH003Model = value;
      }
    }
    
    /// <summary>Return the value of ColSignatureProperty.</summary>
    public readonly VallaraProperty ColSignatureProperty;
    
    /// <summary>
    /// Signature sub-model, paired with ColSignatureProperty; this class never assigns it.
    /// </summary>
    public BkESignatureModel SignatureModel {
      get {
        return _signatureModel;
      }
      protected set {
        _signatureModel = value;
      }
    }
    
    /// <summary>Return the value of ColSignataireProperty.</summary>
    public readonly VallaraProperty ColSignataireProperty;
    
    /// <summary>
    /// Sub-model for signatories, paired with ColSignataireProperty; reads null until a subclass
    /// sets it.
    /// </summary>
    public BkESignataireModel SignataireModel {
      get {
        return _signataireModel;
      }
      protected set {
        _signataireModel = value;
      }
    }
    
    /// <summary>Return the value of ColBankEbicsToSignataireLinkProperty.</summary>
    public readonly VallaraProperty ColBankEbicsToSignataireLinkProperty;
    
    /// <summary>
    /// Sub-model for the link entity that is indexed by a two-argument secondary key in the
    /// constructor.
    /// </summary>
    public BkEBankEbicsToSignataireLinkModel BankEbicsToSignataireLinkModel {
      get {
        return _bankEbicsToSignataireLinkModel;
      }
      protected set {
        _bankEbicsToSignataireLinkModel = value;
      }
    }
    
    /// <summary>Return the value of ColRegleDeSignatureProperty.</summary>
    public readonly VallaraProperty ColRegleDeSignatureProperty;
    
    /// <summary>
    /// Sub-model for signature rules, whose collection uses the three-argument secondary key index.
    /// </summary>
    public BkERegleDeSignatureModel RegleDeSignatureModel {
      get {
        return _regleDeSignatureModel;
      }
      protected set {
        _regleDeSignatureModel = value;
      }
    }
    
    /// <summary>Initialize the model's sub-factories.</summary>
    protected abstract void InitSubFactories();
    /// <summary>
    /// Backing fields for the sub-model properties. C# starts them as null, and only the protected
    /// setters write them.
    /// </summary>
    private BkEBankEbicsModel _bankEbicsModel;
    private BkEServiceBankModel _serviceBankModel;
    private BkECertificatX509Model _certificatX509Model;
    private BkEHistoriqueConnexionModel _historiqueConnexionModel;
    private BkESessionModel _sessionModel;
    private BkESessionServiceModel _sessionServiceModel;
    private BkETypeFichierModel _typeFichierModel;
    private BkEBankVisuelModel _bankVisuelModel;
    private BkESauvegardeModel _sauvegardeModel;
    private BkEBanckConfigurationModel _banckConfigurationModel;
    private BkEParamOptionH003Model _paramOptionH003Model;
    private BkESignatureModel _signatureModel;
    private BkESignataireModel _signataireModel;
    private BkEBankEbicsToSignataireLinkModel _bankEbicsToSignataireLinkModel;
    private BkERegleDeSignatureModel _regleDeSignatureModel;
  }
}
