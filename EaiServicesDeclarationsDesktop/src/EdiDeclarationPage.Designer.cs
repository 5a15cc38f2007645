using Eai.Services.Declarations.Bizlog.Declaration;

namespace Eai.Services.Declarations.Desktop
{
    internal partial class EdiDeclarationPage : Eai.Shell.Desktop.Main.EaiGridPage
    {
        private const string TABLENAME_STATUSDETAIL = "StatusDetails";
        private const string TABLENAME_DECLARATION = "Declaration";
        private const string COLUMNNAME_TYPEDECL = "Type";
        private const string COLUMNNAME_SAVEFOLDER = "SaveFolder";
        private const string COLUMNNAME_ISARCHIVE = "IsArchive";
        private const string COLUMNNAME_STATUSNAME = "StatusName";
        private const string COLUMNNAME_COMMENT = "Comment";
        private const string COLUMNNAME_DESCRIPTION = "Description";
        private const string COLUMNNAME_ISTEST = "IsTest";
        private const string COLUMNNAME_ICON = "Icon";
        private const string COLUMNNAME_ICONINDEX = "IconIndex";
        private const string COLUMNNAME_INFORMATIONURL = "InformationUrl";
        private const string COLUMNNAME_HASSTATUSDETAILS = "HasStatusDetails";
        private const string COLUMNNAME_MONTANT = "Montant";
        private const string COLUMNNAME_TYPEDOCUMENT = "TypeDocument";
        private const string COLUMNNAME_GRIDSTATUS = "Status";
        private const string COLUMNNAME_NATURE = "Nature";

        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Eai.Services.Declarations.Model.Declaration.EdiDeclarationDeclarationTypeEnum _type;
        private System.Collections.Generic.List<Eai.Services.Declarations.Model.Declaration.EdiDeclarationNatureEnum> _nature;
        private Eai.Services.Declarations.Model.Declaration.IEdiDeclarationManager _declarationManager;
        private System.Windows.Forms.ImageList _iconsGridSmall;
        private DeclarationResources _resources;
        private Janus.Windows.UI.Dock.UIPanelManager uiPanelManager1;
        private Janus.Windows.UI.Dock.UIPanel uiPanel2;
        private Janus.Windows.UI.Dock.UIPanelInnerContainer uiPanel2Container;
        private Janus.Windows.UI.Dock.UIPanel uiPanel3;
        private Janus.Windows.UI.Dock.UIPanelGroup uiPanel0;
        private Janus.Windows.UI.Dock.UIPanel uiPanel5;
        private Janus.Windows.UI.Dock.UIPanelInnerContainer uiPanel5Container;
        private Janus.Windows.EditControls.UIButton _btnBilan;
        private Janus.Windows.UI.Dock.UIPanelGroup uiPanel4;
        private Janus.Windows.UI.Dock.UIPanel uiPanel6;
        private Janus.Windows.UI.Dock.UIPanelInnerContainer uiPanel6Container;
        private Janus.Windows.EditControls.UIButton _buttonSentDeclaration;
        private Janus.Windows.EditControls.UIButton _buttonImport;
        private Janus.Windows.EditControls.UIButton _buttonSave;
        private Janus.Windows.EditControls.UIButton _buttonEdit;
        private Janus.Windows.EditControls.UIButton _buttonUpdateDeclarationStatus;
        private Janus.Windows.EditControls.UIButton _btnApercu;
        private Janus.Windows.EditControls.UIButton _btnShowAed;
        private Janus.Windows.GridEX.GridEX _gridEXStatus;
        private Janus.Windows.GridEX.GridEX _gridEXFollowUp;
        private System.Windows.Forms.Panel _panelButtons;
        private System.Windows.Forms.ImageList imageList1;
        private Syncfusion.Windows.Forms.Tools.FlowLayout flowLayout1;
        private Janus.Windows.EditControls.UIButton _btnRemboursement;
        private EdiVatDesktopService _desktopService;
        private Janus.Windows.GridEX.GridEXLayout _gridEXDefaultLayout;
        private Janus.Windows.GridEX.GridEXLayout _gridEXDetailDefaultLayout;
        private System.Collections.ArrayList _expandingRow;
        private Eai.Shell.Model.Shared.IEaiSharedManager _sharedManager;
        private System.Collections.Hashtable _htGridConfigs;
        private System.Collections.Hashtable _htExpands;
        private System.Collections.Hashtable _htInitExpands;
        private bool _isAcroOk;
        private bool _hasInformationUrl;
        private bool _bInitStyle;
        private bool _bLoaded;
        private int _initHeight;
        private EaiDeclGridDataSource _declDataSource;
        private EaiStatusGridDataSource _statusDataSource;
        private EdiNotificationServerObject _notificationServer;
        private System.Threading.Thread _notificationThread;
        private Janus.Windows.UI.CommandBars.UICommand _cmdPopupImportCsv;
        private Janus.Windows.UI.CommandBars.UICommand _cmdPopupExportCsv;
        private Janus.Windows.UI.CommandBars.UICommand _cmdPopupRemboursement;
        private Janus.Windows.UI.CommandBars.UICommand _showDadsuInscription;
        private Janus.Windows.UI.CommandBars.UICommand _cmdPopupDadsuInscription;
        private Eai.Shell.Desktop.Main.Serialization.EaiGridConfig _memoConf;
        private Eai.Shell.Desktop.Main.Serialization.EaiGridConfig _memoConf2;
        private Janus.Windows.UI.CommandBars.UICommand _cmdImportCsv;
        private Janus.Windows.UI.CommandBars.UICommand _cmdExportCsv;
        private Janus.Windows.UI.CommandBars.UICommand _cmdRemboursement;
        private Janus.Windows.UI.CommandBars.UICommand _cmdImport;
        private Janus.Windows.UI.CommandBars.UICommand _cmdExport;
        private bool _updateOnBegin;
        private bool _bFromPurgeTree;
        private Janus.Windows.GridEX.GridEXFilterCondition _filter;
        private Janus.Windows.GridEX.GridEXFilterCondition _folderFilter;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
