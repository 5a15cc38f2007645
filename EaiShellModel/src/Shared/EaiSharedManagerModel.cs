/*
 * Abstract manager model that groups six sub-models: event log, XSL transform, setting, login,
 * notification e-mail and category option. Its constructor marks itself as a manager. It then
 * declares one collection property per sub-model, each bound by an expression to a key index of
 * that type, and finally calls the abstract InitSubFactories. Subclasses use that hook to fill the
 * sub-model properties through their protected setters. Because the hook runs inside this base
 * constructor, it runs before any subclass constructor body.
 */
namespace Eai.Shell.Model.Shared {
    using System;

    [Serializable]
    public abstract class EaiSharedManagerModel : Eai.Shell.Model.Main.EaiShellTransactableModel {
        
        /// <summary>
        /// Each sub-model field stays null until a subclass assigns it, normally in
        /// InitSubFactories.
        /// </summary>
        private EaiEventLogModel _eventLogModel;

        private EaiXslTransformModel _xslTransformModel;

        private EaiSettingModel _settingModel;

        private EaiLoginModel _loginModel;

        private EaiNotificationEMailModel _notificationEMailModel;

        private EaiCategoryOptionModel _categoryOptionModel;

        public readonly Valdera.Kernel.Meta.VallaraProperty ColEventLogProperty;

        public readonly Valdera.Kernel.Meta.VallaraProperty ColXslTransformProperty;

        public readonly Valdera.Kernel.Meta.VallaraProperty ColSettingProperty;

        public readonly Valdera.Kernel.Meta.VallaraProperty ColLoginProperty;

        public readonly Valdera.Kernel.Meta.VallaraProperty ColNotificationEMailProperty;

        public readonly Valdera.Kernel.Meta.VallaraProperty ColCategoryOptionProperty;

        protected EaiSharedManagerModel(Valdera.Kernel.Meta.VallaraBaseWorld world, System.Type type, string name, string externalName) : 
                base(world, type, name, externalName) {
            // Manager status is set before any collection property is created.
            this.SetIsManager();
            // Each collection expression names a key index on the target type, so these
            // collections depend on the indexes those models define.
            this.ColEventLogProperty = new Valdera.Kernel.Meta.VallaraProperty(this, "eventLogs", Valdera.Kernel.Collections.VallaraCollection.DefaultDomain, "EaiEventLog.IdxSecondaryKey(*)");
            this.ColXslTransformProperty = new Valdera.Kernel.Meta.VallaraProperty(this, "xslTransforms", Valdera.Kernel.Collections.VallaraCollection.DefaultDomain, "EaiXslTransform.IdxSecondaryKey(*)");
            this.ColSettingProperty = new Valdera.Kernel.Meta.VallaraProperty(this, "settings", Valdera.Kernel.Collections.VallaraCollection.DefaultDomain, "EaiSetting.IdxSecondaryKey(*)");
            this.ColLoginProperty = new Valdera.Kernel.Meta.VallaraProperty(this, "logins", Valdera.Kernel.Collections.VallaraCollection.DefaultDomain, "EaiLogin.IdxSecondaryKey(*)");
            this.ColNotificationEMailProperty = new Valdera.Kernel.Meta.VallaraProperty(this, "notificationEMails", Valdera.Kernel.Collections.VallaraCollection.DefaultDomain, "EaiNotificationEMail.IdxSecondaryKey(*)");
            // categoryOptions is the only collection bound to IdxPrimaryKey rather than
            // IdxSecondaryKey.
            this.ColCategoryOptionProperty = new Valdera.Kernel.Meta.VallaraProperty(this, "categoryOptions", Valdera.Kernel.Collections.VallaraCollection.DefaultDomain, "EaiCategoryOption.IdxPrimaryKey(*)");
            // This virtual call runs before the subclass constructor body, so subclass fields set
            // in that body still hold defaults here. The collection properties above are already
            // assigned.
            this.InitSubFactories();
        }

        /// <summary>
        /// Returns null if InitSubFactories did not set it; the other five properties behave the
        /// same way.
        /// </summary>
        public EaiEventLogModel EventLogModel {
            get {
                return this._eventLogModel;
            }
            protected set {
                this._eventLogModel = value;
            }
        }

        public EaiXslTransformModel XslTransformModel {
            get {
                return this._xslTransformModel;
            }
            protected set {
                this._xslTransformModel = value;
            }
        }

        public EaiSettingModel SettingModel {
            get {
                return this._settingModel;
            }
            protected set {
                this._settingModel = value;
            }
        }

        public EaiLoginModel LoginModel {
            get {
                return this._loginModel;
            }
            protected set {
                this._loginModel = value;
            }
        }

        public EaiNotificationEMailModel NotificationEMailModel {
            get {
                return this._notificationEMailModel;
            }
            protected set {
                this._notificationEMailModel = value;
            }
        }

        public EaiCategoryOptionModel CategoryOptionModel {
            get {
                return this._categoryOptionModel;
            }
            protected set {
                this._categoryOptionModel = value;
            }
        }

        /// <summary>
        /// Called exactly once, at the end of this class's constructor; an override must not rely
        /// on state that its own constructor body sets.
        /// </summary>
        protected abstract void InitSubFactories();
    }
}
