/*
 * Root world of the Ebics model. Its constructor registers nine enum domains, imports the Main and
 * Bank packages and the EaiModel world, and turns on automatic sub-object creation and scope mode.
 * A static Instance slot, which only derived classes can set, and two abstract accessors give
 * access to the main and bank manager models.
 */
namespace Eai.Services.BankEbics.Model.Main {
  using Eai.Services.BankEbics.Model.Bank;
  using Valdera.Kernel.Meta;
  using Valdera.Kernel.Core;
  using Valdera.Kernel.Expressions;
  using Valdera.Kernel.Collections;
  using static Valdera.Kernel.Domains.VallaraCSharpEnum;
  using Eai.Shell.Model.Main;
  
  /// <summary>Model generated from UML model.</summary>
  public abstract class BkEModel : VallaraBaseWorld {
    
    /// <summary>Initialize an instance of the BkEModel model class.</summary>
    protected BkEModel() : 
            base("Ebics", "") {
      AddDomain(Domain.MakeDomain(typeof(BkETypeCertificat), false));
      AddDomain(Domain.MakeDomain(typeof(BkEBankState), false));
      AddDomain(Domain.MakeDomain(typeof(BkEEtatTransfert), false));
      AddDomain(Domain.MakeDomain(typeof(BkETypePhaseRequete), false));
      AddDomain(Domain.MakeDomain(typeof(BkENormeTypeFichierEnum), false));
      AddDomain(Domain.MakeDomain(typeof(BkETypeSens), false));
      AddDomain(Domain.MakeDomain(typeof(BkETypeParamOptionH003Valeur), false));
      AddDomain(Domain.MakeDomain(typeof(BkETypeParamOptionH003Relation), false));
      AddDomain(Domain.MakeDomain(typeof(BkETypeParamOptionH003Reference), false));
      AddImportedPackage("Eai.Services.BankEbics.Model.Main");
      AddImportedPackage("Eai.Services.BankEbics.Model.Bank");
      // ImportedEaiModel is assigned by a field initializer, so it already holds EaiModel.Instance
      // when this line runs.
      AddImportedWorld(ImportedEaiModel);
      AutoCreateSubObjects = true;
      UseScopeMode = true;
    }
    
    /// <summary>Return the value of ImportedEaiModel.</summary>
    public readonly EaiModel ImportedEaiModel = EaiModel.Instance;
    
    /// <summary>Gets the value the Instance property.</summary>
    public static BkEModel Instance {
      // Returns null until a derived class assigns it; nothing in this class does.
      get {
        return _instance;
      }
      protected set {
        _instance = value;
      }
    }
    
    /// <summary>Gets the value the MainManagerModel property.</summary>
    public abstract BkEMainManagerModel MainManagerModel {
      get;
    }
    
    /// <summary>Gets the value the BankModel property.</summary>
    public abstract BkEBankManagerModel BankModel {
      get;
    }
    /// <summary>
    /// One static slot shared by the whole process, written only through the protected setter.
    /// </summary>
    private static BkEModel _instance;
  }
}
