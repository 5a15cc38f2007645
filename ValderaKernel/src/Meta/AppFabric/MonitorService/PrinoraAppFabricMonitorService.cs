/*
 * Builds the counters that track cache-server requests (Get, GetIfNewer, GetByTags, Add, Delete,
 * Lock and Unlock) and hands each one to the base monitor service through RegisterStatisticsItem.
 * The constructor creates all eighteen items. For every operation except Add and Delete, it links
 * the success, failure and, for GetByTags, "success but empty" items to that operation's total
 * item through Parent. Outside code reaches each item through a read-only property. IsEnabled ties
 * the whole monitor to one configuration flag.
 */
using System;
using Valdera.Kernel.Diagnostics.MonitorService;

namespace Valdera.Kernel.Meta.AppFabric.MonitorService
{
    /// <summary>
    /// The constructor is internal, so code outside this assembly cannot create one and must get it
    /// through the service container. The container registers it under
    /// IPrinoraAppFabricMonitorService.
    /// </summary>
    public class PrinoraAppFabricMonitorService : PrinoraAbstractMonitorService, IPrinoraAppFabricMonitorService
    {
        internal PrinoraAppFabricMonitorService()
            : base("AppFabric")
        {
            // Each item is created and registered right away, before the next one, so registration
            // order follows the order in the constructor. The string passed in is the label the
            // item carries.
            get = new PrinoraStatisticsItem("Get (total)");
            RegisterStatisticsItem(get);

            successfullGet = new PrinoraStatisticsItem("Get (success)");
            RegisterStatisticsItem(successfullGet);

            failedGet = new PrinoraStatisticsItem("Get (failed)");
            RegisterStatisticsItem(failedGet);
            // Parent is assigned through the properties, which return the backing fields. This
            // works only because all three fields of the group were set just above; moving these
            // lines earlier would link null items.
            SuccessfullGet.Parent = Get;
            FailedGet.Parent = Get;
            getIfNewer = new PrinoraStatisticsItem("GetIfNewer (total)");
            RegisterStatisticsItem(getIfNewer);

            successfullGetIfNewer = new PrinoraStatisticsItem("GetIfNewer (success)");
            RegisterStatisticsItem(successfullGetIfNewer);

            failedGetIfNewer = new PrinoraStatisticsItem("GetIfNewer (failed)");
            RegisterStatisticsItem(failedGetIfNewer);
            SuccessfullGetIfNewer.Parent = GetIfNewer;
            FailedGetIfNewer.Parent = GetIfNewer;
            getObjectsByAllTags = new PrinoraStatisticsItem("GetByTags (total)");
            RegisterStatisticsItem(getObjectsByAllTags);

            successfullGetObjectsByAllTags = new PrinoraStatisticsItem("GetByTags (success)");
            RegisterStatisticsItem(successfullGetObjectsByAllTags);

            // This third child of the GetByTags total sits beside success and failure. Only this
            // operation has it.
            successfullButEmptyGetObjectsByAllTags = new PrinoraStatisticsItem("GetByTags (success but empty)");
            RegisterStatisticsItem(successfullButEmptyGetObjectsByAllTags);

            failedGetObjectsByAllTags = new PrinoraStatisticsItem("GetByTags (failed)");
            RegisterStatisticsItem(failedGetObjectsByAllTags);
            SuccessfullGetObjectsByAllTags.Parent = GetObjectsByAllTags;
            SuccessfullButEmptyGetObjectsByAllTags.Parent = GetObjectsByAllTags;
            FailedGetObjectsByAllTags.Parent = GetObjectsByAllTags;
            // Add and Delete are single items with no total/success/failure split and no Parent
            // link.
            add = new PrinoraStatisticsItem("Add");
            RegisterStatisticsItem(add);


            delete = new PrinoraStatisticsItem("Delete");
            RegisterStatisticsItem(delete);

            // The lock group follows the Get pattern but names its total "attempts". Both children
            // point at LockAttempts, not at a field called "lock".
            lockAttempts = new PrinoraStatisticsItem("Lock (total)");
            RegisterStatisticsItem(lockAttempts);

            successfullLock = new PrinoraStatisticsItem("Lock (success)");
            RegisterStatisticsItem(successfullLock);

            failedLock = new PrinoraStatisticsItem("Lock (failed)");
            RegisterStatisticsItem(failedLock);
            SuccessfullLock.Parent = LockAttempts;
            FailedLock.Parent = LockAttempts;
            unlockAttempts = new PrinoraStatisticsItem("Unlock (total)");
            RegisterStatisticsItem(unlockAttempts);

            successfullUnlock = new PrinoraStatisticsItem("Unlock (success)");
            RegisterStatisticsItem(successfullUnlock);

            failedUnlock = new PrinoraStatisticsItem("Unlock (failed)");
            RegisterStatisticsItem(failedUnlock);
            SuccessfullUnlock.Parent = UnlockAttempts;
            FailedUnlock.Parent = UnlockAttempts;
        }

        // Properties
        private PrinoraStatisticsItem get;
        /// <summary>
        /// Every exposed item has a private setter that nothing calls. The constructor assigns the
        /// backing fields directly, so the references stay fixed for the life of the service.
        /// </summary>
        public PrinoraStatisticsItem Get
        {
            get { return get; }
            private set { get = value; }
        }

        private PrinoraStatisticsItem delete;
        public PrinoraStatisticsItem Delete
        {
            get { return delete; }
            private set { delete = value; }
        }

        private PrinoraStatisticsItem add;
        public PrinoraStatisticsItem Add
        {
            get { return add; }
            private set { add = value; }
        }

        private PrinoraStatisticsItem successfullGet;
        public PrinoraStatisticsItem SuccessfullGet
        {
            get { return successfullGet; }
            private set { successfullGet = value; }
        }

        private PrinoraStatisticsItem failedGet;
        public PrinoraStatisticsItem FailedGet
        {
            get { return failedGet; }
            private set { failedGet = value; }
        }

        private PrinoraStatisticsItem getIfNewer;
        public PrinoraStatisticsItem GetIfNewer
        {
            get { return getIfNewer; }
            private set { getIfNewer = value; }
        }

        private PrinoraStatisticsItem successfullGetIfNewer;
        public PrinoraStatisticsItem SuccessfullGetIfNewer
        {
            get { return successfullGetIfNewer; }
            private set { successfullGetIfNewer = value; }
        }

        private PrinoraStatisticsItem failedGetIfNewer;
        public PrinoraStatisticsItem FailedGetIfNewer
        {
            get { return failedGetIfNewer; }
            private set { failedGetIfNewer = value; }
        }

        private PrinoraStatisticsItem getObjectsByAllTags;
        public PrinoraStatisticsItem GetObjectsByAllTags
        {
            get { return getObjectsByAllTags; }
            private set { getObjectsByAllTags = value; }
        }

        private PrinoraStatisticsItem successfullGetObjectsByAllTags;
        public PrinoraStatisticsItem SuccessfullGetObjectsByAllTags
        {
            get { return successfullGetObjectsByAllTags; }
            private set { successfullGetObjectsByAllTags = value; }
        }

        private PrinoraStatisticsItem successfullButEmptyGetObjectsByAllTags;
        public PrinoraStatisticsItem SuccessfullButEmptyGetObjectsByAllTags
        {
            get { return successfullButEmptyGetObjectsByAllTags; }
            private set { successfullButEmptyGetObjectsByAllTags = value; }
        }

        private PrinoraStatisticsItem failedGetObjectsByAllTags;
        public PrinoraStatisticsItem FailedGetObjectsByAllTags
        {
            get { return failedGetObjectsByAllTags; }
            private set { failedGetObjectsByAllTags = value; }
        }

        private PrinoraStatisticsItem lockAttempts;
        public PrinoraStatisticsItem LockAttempts
        {
            get { return lockAttempts; }
            private set { lockAttempts = value; }
        }

        private PrinoraStatisticsItem failedLock;
        public PrinoraStatisticsItem FailedLock
        {
            get { return failedLock; }
            private set { failedLock = value; }
        }

        private PrinoraStatisticsItem successfullLock;
        public PrinoraStatisticsItem SuccessfullLock
        {
            get { return successfullLock; }
            private set { successfullLock = value; }
        }

        private PrinoraStatisticsItem unlockAttempts;
        public PrinoraStatisticsItem UnlockAttempts
        {
            get { return unlockAttempts; }
            private set { unlockAttempts = value; }
        }

        private PrinoraStatisticsItem failedUnlock;
        public PrinoraStatisticsItem FailedUnlock
        {
            get { return failedUnlock; }
            private set { failedUnlock = value; }
        }

        private PrinoraStatisticsItem successfullUnlock;
        public PrinoraStatisticsItem SuccessfullUnlock
        {
            get { return successfullUnlock; }
            private set { successfullUnlock = value; }
        }

        /// <summary>
        /// The getter reads PrinoraCacheConfigContainer.MonitorAppFabricRequests on every access
        /// and does not cache it. A change to that flag is seen the next time the base class asks.
        /// </summary>
        protected override Boolean IsEnabled
        {
            get { return PrinoraCacheConfigContainer.MonitorAppFabricRequests; }
        }
    }
}
