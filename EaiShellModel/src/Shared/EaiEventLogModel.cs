/*
 * Builds the metadata for event-log records stored in the "EaiEventLog" table. Each field is a
 * VallaraProperty created in the constructor along with its domain, so string lengths and
 * comparison modes are fixed here and not in the shared type domains. After the properties, the
 * constructor marks CreationDateTime as a result, adds an index on ItemIdentification, makes SBMId
 * the secondary key, names the table and finally runs the user-code hook. Collections are built
 * through the override as VallaraList<EaiEventLog>, which the typed NewCollection relies on for
 * its cast.
 */
namespace Eai.Shell.Model.Shared {
    using System;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Security;
    using Eai.Shell.Model.Main;
    using System.Resources;

    [Serializable]
    public abstract class EaiEventLogModel : EaiShellTransactableModel {

        #region Instances variables

        public readonly VallaraProperty SBMIdProperty;

        public readonly VallaraProperty SeverityProperty;

        public readonly VallaraProperty CodeEventProperty;

        public readonly VallaraProperty ItemIdentificationProperty;

        public readonly VallaraProperty ServiceProperty;

        public readonly VallaraProperty DescriptionProperty;

        public readonly VallaraProperty CreationDateProperty;

        public readonly VallaraProperty CreationTimeProperty;

        public readonly VallaraProperty IsArchiveProperty;

        public readonly VallaraProperty SaveFolderProperty;

        public readonly VallaraProperty CreationDateTimeProperty;

        public readonly VallaraIndex ByIdentifiantIndex;

        #endregion
        #region Constructors

        protected EaiEventLogModel(VallaraBaseWorld world, Type type, string name): base(world, type, name, "EventLog") {
            // SBMId allows 64 characters and compares in lowercase mode.
            this.SBMIdProperty = new VallaraProperty(this, "SBMId", Valdera.Kernel.Core.VallaraString.Domain.Make(64, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.Lowercase, Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.None), ((VallaraProperty.Flags)(1L)));
            this.SeverityProperty = new VallaraProperty(this, "Severity", Valdera.Kernel.Domains.VallaraCSharpEnum.Domain.MakeDomain(typeof(EaiEventLogSeverityEnum), false), ((VallaraProperty.Flags)(1L)));
            // CodeEvent allows 50 characters, while ItemIdentification, Service and Description
            // below each allow 512, all with lowercase comparison.
            this.CodeEventProperty = new VallaraProperty(this, "CodeEvent", Valdera.Kernel.Core.VallaraString.Domain.Make(50, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.Lowercase, Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.None), ((VallaraProperty.Flags)(1L)));
            this.ItemIdentificationProperty = new VallaraProperty(this, "ItemIdentification", Valdera.Kernel.Core.VallaraString.Domain.Make(512, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.Lowercase, Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.None), ((VallaraProperty.Flags)(1L)));
            this.ServiceProperty = new VallaraProperty(this, "Service", Valdera.Kernel.Core.VallaraString.Domain.Make(512, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.Lowercase, Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.None), ((VallaraProperty.Flags)(1L)));
            this.DescriptionProperty = new VallaraProperty(this, "Description", Valdera.Kernel.Core.VallaraString.Domain.Make(512, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.Lowercase, Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.None), ((VallaraProperty.Flags)(1L)));
            // Date and time are separate properties using the kernel's default domains, while
            // CreationDateTime below uses a domain for System.DateTime.
            this.CreationDateProperty = new VallaraProperty(this, "CreationDate", Valdera.Kernel.DateTime.VallaraDate.DefaultDomain, ((VallaraProperty.Flags)(1L)));
            this.CreationTimeProperty = new VallaraProperty(this, "CreationTime", Valdera.Kernel.DateTime.VallaraTime.DefaultDomain, ((VallaraProperty.Flags)(1L)));
            this.IsArchiveProperty = new VallaraProperty(this, "IsArchive", "IsArchive", Valdera.Kernel.Core.VallaraBoolean.DefaultDomain, ((VallaraProperty.Flags)(129L)));
            // SaveFolder is the only property here with NoCase comparison, a 255-character limit
            // and no flags argument.
            this.SaveFolderProperty = new VallaraProperty(this, "SaveFolder", Valdera.Kernel.Core.VallaraString.Domain.Make(255, Valdera.Kernel.Core.VallaraString.Domain.CmpEnum.NoCase, Valdera.Kernel.Core.VallaraString.Domain.CharConstraintEnum.None, false, true));
            this.CreationDateTimeProperty = new VallaraProperty(this, "CreationDateTime", Valdera.Kernel.Meta.VallaraDomain.ForType(typeof(System.DateTime)), ((VallaraProperty.Flags)(259L)));
            this.CreationDateTimeProperty.SetIsResult();
            // The index reads ItemIdentificationProperty when the array is built, so it must come
            // after that field is assigned; otherwise the array would hold null.
            this.ByIdentifiantIndex = new VallaraIndex(this, "ByIdentifiant", new VallaraProperty[] {
                        this.ItemIdentificationProperty}, false, true, "", true);
            // The shared manager's eventLogs collection is bound to
            // EaiEventLog.IdxSecondaryKey(*), so it depends on this SBMId key.
            this.MakeSecondaryKey(new VallaraProperty[] {
                        this.SBMIdProperty}, true);
            this.TableName = "EaiEventLog";
            // The hook runs last, so code added to it sees every property, index, key and the
            // table name already set.
            this.ConstructorUserCode();
        }
        #endregion
        #region Methods

        /// <summary>
        /// The cast holds only while the base call builds its collection through the override
        /// below, which always returns VallaraList&lt;EaiEventLog&gt;.
        /// </summary>
        public VallaraList<EaiEventLog> NewCollection() {
            // If the five-argument NewCollection returns any other collection type, this cast
            // throws InvalidCastException.
            return ((VallaraList<EaiEventLog>)(base.NewCollection()));
        }

        /// <summary>
        /// Passes all arguments through unchanged to a list typed for EaiEventLog.
        /// </summary>
        public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly) {
            return new VallaraList<EaiEventLog>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        #endregion
        #region Extended Methods

        protected override string GetDefaultRegistrationKey() {
            // The key is a literal string, not taken from the runtime type, so renaming or moving
            // the class does not change it.
            return "Eai.Shell.Model.Shared.EaiEventLog";
        }

        public override System.Resources.ResourceManager GetResourceManager() {
            // Localized strings for this model come from the shared EaiSharedBaseStrings
            // resources.
            return EaiSharedBaseStrings.ResourceManager;
        }

        /// <summary>
        /// Empty hook, called as the constructor's last step.
        /// </summary>
        private void ConstructorUserCode() {}

        #endregion
    }
}
