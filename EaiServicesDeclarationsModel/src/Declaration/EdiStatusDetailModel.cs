/*
 * Declares the schema for status-detail rows stored in table EdiStatusDetail. The constructor
 * builds each column as a VallaraProperty with its domain, length and mandatory flag. It then adds
 * two indexes, a secondary key and a reference to EdiDeclaration.SBMId. For stored data whose
 * meta-model version is below 1, the schema-patch pair queues SQL that backfills FacilityId,
 * StatusId and the period bounds. Collections made through the model are typed as
 * VallaraList<EdiStatusDetail>, and localized text comes from EdiDeclarationBaseStrings.
 */
using System;
using System.Resources;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Abstract: a subclass supplies its own type and name through the protected constructor, which
	/// passes "StatusDetail" to the base model.
	/// </summary>
	[Serializable]
	public abstract class EdiStatusDetailModel : EdiDeclTransactableModel
	{
        /// <summary>
        /// Each field holds a column descriptor created once in the constructor. Being readonly,
        /// they cannot be replaced after construction.
        /// </summary>
        public readonly VallaraProperty DeclarationIdProperty;
        public readonly VallaraProperty TaxDebtorNameProperty;
        public readonly VallaraProperty TaxDebtorIdProperty;
        public readonly VallaraProperty RecipientNameProperty;
        public readonly VallaraProperty RecipientIdProperty;
        public readonly VallaraProperty FacilityNameProperty;
        public readonly VallaraProperty FacilityIdProperty;
        public readonly VallaraProperty IsFinalStatusProperty;
        public readonly VallaraProperty LastModificationStampProperty;
        public readonly VallaraProperty StatusProperty;
        public readonly VallaraProperty StatusNameProperty;
        public readonly VallaraProperty DeclarationSBMIdProperty;
        public readonly VallaraProperty PeriodBeginProperty;
        public readonly VallaraProperty PeriodEndProperty;
        public readonly VallaraProperty PeriodiciteProperty;
        public readonly VallaraProperty MontantProperty;
        public readonly VallaraProperty IsLinkedProperty;
        public readonly VallaraProperty IsArchiveProperty;
        public readonly VallaraProperty TypeDocumentProperty;
        public readonly VallaraProperty StatusIdProperty;
        public readonly VallaraProperty IsClientStatusProperty;
        public readonly VallaraProperty IsEdiPortalStatusProperty;
        public readonly VallaraProperty IsErrorStatusProperty;
        public readonly VallaraProperty EntrepriseProperty;
        public readonly VallaraProperty SalariedProperty;
        public readonly VallaraProperty MatriculeProperty;
        public readonly VallaraProperty NIRProperty;
        public readonly VallaraProperty MotifProperty;
        public readonly VallaraProperty DateArretProperty;
        public readonly VallaraProperty DeclarationProperty;

        /// <summary>
        /// ByDeclaration spans eight columns; IdxStatus spans only DeclarationId and StatusId.
        /// </summary>
        public readonly VallaraIndex ByDeclarationIndex;
        public readonly VallaraIndex IdxStatusIndex;


        #region UserDefinedSchemaPatch
        /// <summary>
        /// For an integer version, "&lt;= 0" here and "&lt; 1" in UserDefinedSchemaPatch pick the
        /// same values. A patch is therefore requested exactly when that method would add commands,
        /// for example at version 0 but not at version 1.
        /// </summary>
        protected override bool DefinesUserDefinedSchemaPatch(Valdera.Kernel.Meta.Information.IVallaraInformation fromInfo)
        {
            return fromInfo.BizlogMetaModelVersion <= 0;
        }

        /// <summary>
        /// Adds SQL text to sqlCommands rather than running it, so the order of the Add calls is
        /// the order the updates are meant to apply. FacilityId and StatusId are mandatory and
        /// belong to the secondary key, so empty values are filled first: FacilityId from
        /// RecipientID, and StatusId from DeclarationID.
        /// </summary>
        protected override void UserDefinedSchemaPatch(Valdera.Kernel.Meta.Information.IVallaraInformation fromInfo, VallaraSqlConnection cnx, VallaraCache cache, string tableName, System.Collections.Generic.IList<string> sqlCommands)
        {
            if (fromInfo.BizlogMetaModelVersion < 1)
            {
                //EDI_FRA creation 
                sqlCommands.Add("UPDATE " + tableName + " SET FacilityId = RecipientID WHERE FacilityId is null OR FacilityID = '' ");
                // For a row with DeclarationId "X" and an empty StatusId, both IdxStatus columns
                // end up holding "X".
                sqlCommands.Add("UPDATE " + tableName + " SET StatusId = DeclarationID WHERE StatusId is null OR StatusId = ''");
                // Copies both period bounds from the EdiDeclaration row whose SBMId equals this
                // row's declarationId. Only rows still lacking PeriodBegin, and whose declaration
                // has one, are touched.
                sqlCommands.Add("UPDATE " + tableName + " as SD INNER JOIN  EdiDeclaration as DE on SD.declarationId = DE.SBMId SET SD.PeriodBegin = DE.PeriodBegin,  SD.PeriodEnd = DE.PeriodEnd  WHERE SD.PeriodBegin is null and DE.PeriodBegin is not null");
                // This update must follow the join. Rows still null here had no declaration period
                // to copy, so both bounds get a fixed date. Run first, it would leave the join
                // nothing to fill.
                sqlCommands.Add("UPDATE " + tableName + " as SD SET SD.PeriodBegin = '01/01/2007',  SD.PeriodEnd = '01/01/2007' WHERE SD.PeriodBegin is null");
            }
        }
        #endregion

        #region ConstructorUserCode
        /// <summary>
        /// Runs last in the constructor, after every property, index and the table name are set;
        /// its body is empty.
        /// </summary>
        private void ConstructorUserCode()
        {
        }
        #endregion

        /// <summary>
        /// Columns are built before the indexes and the secondary key because those arrays read the
        /// property fields, which would still be null if created later.
        /// </summary>
        protected EdiStatusDetailModel(VallaraBaseWorld world, Type type, string name) : base(world, type, name, "StatusDetail")
        {
            DeclarationIdProperty = new VallaraProperty(this, "DeclarationId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare));
            // Gives DeclarationId a non-null default, Guid.Empty in string form, before any value
            // is assigned.
            DeclarationIdProperty.DefaultValue = System.Guid.Empty.ToString();

            TaxDebtorNameProperty = new VallaraProperty(this, "TaxDebtorName", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare));
            TaxDebtorIdProperty = new VallaraProperty(this, "TaxDebtorId", VallaraString.Domain.Make(80, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare));
            // Recipient name and id are mandatory, while the tax debtor fields above are optional.
            RecipientNameProperty = new VallaraProperty(this, "RecipientName", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare), VallaraProperty.Flags.Mandatory);
            RecipientIdProperty = new VallaraProperty(this, "RecipientId", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare), VallaraProperty.Flags.Mandatory);
            FacilityNameProperty = new VallaraProperty(this, "FacilityName", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare));
            // FacilityId is mandatory but FacilityName is not. Older rows get FacilityId from
            // RecipientID through the schema patch.
            FacilityIdProperty = new VallaraProperty(this, "FacilityId", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare), VallaraProperty.Flags.Mandatory);
            IsFinalStatusProperty = new VallaraProperty(this, "IsFinalStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            LastModificationStampProperty = new VallaraProperty(this, "LastModificationStamp", VallaraTimestamp.DefaultDomain);
            // The column's domain is derived from DeclarationBizlogStatusEnum, and the mandatory
            // StatusName sits beside it as text.
            StatusProperty = new VallaraProperty(this, "Status", VallaraDomain.ForType(typeof(DeclarationBizlogStatusEnum)), VallaraProperty.Flags.Mandatory);
            StatusNameProperty = new VallaraProperty(this, "StatusName", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare), VallaraProperty.Flags.Mandatory);
            DeclarationSBMIdProperty = new VallaraProperty(this, "DeclarationSBMId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare), VallaraProperty.Flags.Mandatory);
            PeriodBeginProperty = new VallaraProperty(this, "PeriodBegin", VallaraDate.DefaultDomain);
            PeriodEndProperty = new VallaraProperty(this, "PeriodEnd", VallaraDate.DefaultDomain);
            PeriodiciteProperty = new VallaraProperty(this, "Periodicite", "Periodicite", VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);
            MontantProperty = new VallaraProperty(this, "Montant", "Montant", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare)); ;
            IsLinkedProperty = new VallaraProperty(this, "IsLinked", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            IsArchiveProperty = new VallaraProperty(this, "IsArchive", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            TypeDocumentProperty = new VallaraProperty(this, "TypeDocument", "TypeDocument", VallaraString.Domain.Make(255, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare));
            // New rows get the document type "Déclaration" unless another value is set.
            TypeDocumentProperty.DefaultValue = "Déclaration";
            StatusIdProperty = new VallaraProperty(this, "StatusId", VallaraString.Domain.Make(64, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare), VallaraProperty.Flags.Mandatory);
            StatusIdProperty.DefaultValue = System.Guid.Empty;
            IsClientStatusProperty = new VallaraProperty(this, "IsClientStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            IsClientStatusProperty.SetIsResult();
            IsEdiPortalStatusProperty = new VallaraProperty(this, "IsEdiPortalStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            IsEdiPortalStatusProperty.SetIsResult();
            IsErrorStatusProperty = new VallaraProperty(this, "IsErrorStatus", VallaraBoolean.DefaultDomain, VallaraProperty.Flags.Mandatory);
            IsErrorStatusProperty.SetIsResult();
            EntrepriseProperty = new VallaraProperty(this, "Entreprise", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare)); ;
            SalariedProperty = new VallaraProperty(this, "Salaried", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare)); ;
            MatriculeProperty = new VallaraProperty(this, "Matricule", "Matricule", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare)); ;
            NIRProperty = new VallaraProperty(this, "NIR", "NIR", VallaraString.Domain.Make(150, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare)); ;
            MotifProperty = new VallaraProperty(this, "Motif", "Motif", VallaraString.Domain.Make(250, VallaraString.Domain.CmpEnum.Ignore, VallaraString.Domain.CharConstraintEnum.EscapeCompare)); ;
            DateArretProperty = new VallaraProperty(this, "DateArret", "DateArret", VallaraDate.DefaultDomain); ;
            // Object reference to the declaration, found through the lookup string that names
            // EdiDeclaration's IdxSecondaryKey keyed by this row's DeclarationSBMId.
            DeclarationProperty = new VallaraProperty(this, "Declaration", VallaraBaseObject.DefaultDomain, "EdiDeclaration.IdxSecondaryKey(DeclarationSBMId)", VallaraProperty.Flags.Mandatory);
            // ByDeclaration leads with DeclarationSBMId, followed by the same seven columns that
            // make up the secondary key below.
            ByDeclarationIndex = new VallaraIndex(this, "ByDeclaration", new VallaraProperty[] {DeclarationSBMIdProperty, DeclarationIdProperty,
                TaxDebtorIdProperty, RecipientIdProperty, FacilityIdProperty, PeriodBeginProperty, PeriodEndProperty, StatusIdProperty}, true, true, "", true);
            IdxStatusIndex = new VallaraIndex(this, "IdxStatus", new VallaraProperty[] {DeclarationIdProperty, StatusIdProperty}, false, true, "", true);
            // Seven columns form the secondary key: declaration, tax debtor, recipient, facility,
            // both period bounds and status id. The schema patch backfills four of them.
            MakeSecondaryKey(new VallaraProperty[] {DeclarationIdProperty, TaxDebtorIdProperty, RecipientIdProperty, FacilityIdProperty, PeriodBeginProperty, PeriodEndProperty, StatusIdProperty}, true);
            // Marks DeclarationSBMId as pointing at EdiDeclaration.SBMId, the same column the
            // schema patch joins on.
            DeclarationSBMIdProperty.PropertyReferences = new VallaraPropertyThunk[] { new VallaraPropertyThunk(this.WorldObject, "EdiDeclaration", "SBMId") };

            // Set after all columns exist; ConstructorUserCode then runs last.
            this.TableName = "EdiStatusDetail";
            ConstructorUserCode();
        }

        // The EdiDeclTransactableModel.NewCollection() method is
        // not type-safe, so we provide a type-safe alternative here.

        public VallaraList<EdiStatusDetail> NewCollection()
        {
            // The cast holds because the override below always builds a VallaraList<EdiStatusDetail>.
            return (VallaraList<EdiStatusDetail>)base.NewCollection();
        }

        /// <summary>
        /// Passes every argument unchanged to a new VallaraList&lt;EdiStatusDetail&gt;. If a
        /// subclass returned another type here, the cast in the parameterless NewCollection would
        /// throw InvalidCastException.
        /// </summary>
        public override VallaraCollection NewCollection(
            object[] contents,
            VallaraExpression[] sortExpressions,
            int sortBits,
            object[] restrictingValues,
            bool readOnly)
        {
            return new VallaraList<EdiStatusDetail>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }
        /// <summary>
        /// The key is the full name of the EdiStatusDetail type, not of this model class.
        /// </summary>
        protected override string GetDefaultRegistrationKey()
        {
            return "Eai.Services.Declarations.Model.Declaration.EdiStatusDetail";
        }
        

        /// <summary>
        /// Localized strings for this model come from the shared EdiDeclarationBaseStrings
        /// resources.
        /// </summary>
        public override ResourceManager GetResourceManager()
        {
            return EdiDeclarationBaseStrings.ResourceManager;
        }
	}
}
