/*
 * Collects pending inserts, updates and deletes of cached business objects, locks them through the
 * cache's lock manager and writes them to the database when TryExecute runs. TryExecute pops the
 * modified sequences and runs the mode step: builder validation and historization, or parsing of a
 * replication file. It then takes the database sync lock of every touched class map, one per
 * recursion level, and has _dbSyncCommit send the objects, grouped by factory, as prepared
 * commands, SQL batches or tolerant fallbacks. After the database commit it pushes the objects
 * into their class maps under a new commit tick. If that first commit reports failure, the tracked
 * state is reset and the whole sequence is run again under a second locking pass. Close releases
 * or discards the connection and every lock taken by AutoLock. FilterObject and FilterObjects lay
 * pending changes over index lookups so that readers see this transaction's own writes.
 */
namespace Valdera.Kernel.Meta {

using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.MonitorService;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Diagnostics;

//--------------------------------------------------------------------------
public sealed class VallaraTransaction : VallaraObjectBuilder,VallaraLockOwner {

 /// <summary>
 /// Selects what _doActions runs before commit. Only the replication constructor sets
 /// ReplicationFile; every other constructor leaves the default builder path.
 /// </summary>
 private enum VallaraTransactionMode {
  ObjectBuilder, ReplicationFile, Default = ObjectBuilder
 }
 private VallaraTransactionMode _trMode = VallaraTransactionMode.Default;

 //-------------------------------------------------------------------------
 public sealed class OptionFlags {
 /// <summary>
 /// Bit flags combined into _options and tested with a bitwise AND. For each operation, the Skip
 /// flag marks a failing row Forgotten and goes on, while the other flag retries the row as the
 /// opposite operation.
 /// </summary>
 public const int 
  InsertOrSkip       =  1, 
  InsertOrUpdate     =  2,
  UpdateOrSkip       =  4, 
  UpdateOrInsert     =  8, 
  DeleteOrSkip       = 16; 

 /// <summary>
 /// Equals 4 | 16 | 1 = 21: failing updates, deletes and inserts are skipped rather than retried.
 /// </summary>
 public static readonly int TolerantSkip  = UpdateOrSkip | DeleteOrSkip | InsertOrSkip ; 
 /// <summary>
 /// Equals 2 | 8 | 16 = 26: a failing insert is retried as an update and a failing update as an
 /// insert. DeleteOrSkip is set here too, because a delete has no opposite operation to retry with.
 /// </summary>
 public static readonly int TolerantRetry = InsertOrUpdate | UpdateOrInsert | DeleteOrSkip ; 
 /// <summary>
 /// The private constructor keeps the class a holder of constants only.
 /// </summary>
 private OptionFlags() { } 
 } 

 /// <summary>
 /// Supplies connections, the lock manager, the sequence manager, class maps and the commit tick.
 /// </summary>
 private       VallaraCache               _cache            ;
 /// <summary>
 /// Holds this when no outside owner was given. AutoLock and _autoUnlock compare it with this to
 /// choose between taking locks themselves and only checking an outside owner's locks.
 /// </summary>
 private       VallaraLockOwner           _lockOwner        ; 
 /// <summary>
 /// When true, Insert, Update and Delete send SQL at once on a connection allocated by the
 /// constructor, and _commit returns before any class-map work.
 /// </summary>
 private       bool                   _autoCommit       ;
 /// <summary>
 /// Null until commit except in autoCommit mode. _dbSyncCommit writes the tracked objects only when
 /// it finds this null and allocates the connection itself.
 /// </summary>
 private       VallaraSqlConnection       _sqlCnx           ;
 /// <summary>
 /// Set by Cancel and read right after _doActions; when set, the commit is skipped and the
 /// sequences are pushed back.
 /// </summary>
 private       bool                   _cancelled        ;    
 /// <summary>
 /// OptionFlags mask; 0 means strict, so any SQL failure aborts the commit.
 /// </summary>
 private       int                    _options          ;
 /// <summary>
 /// When set, Delete does not cascade to relationship objects through DeleteRelationshipObject.
 /// </summary>
 private       bool                   _ignoreVitalLinks ;
 /// <summary>
 /// Counts rows handled by a tolerant fallback or skip. TryExecute returns true only while it is 0,
 /// even after a successful commit.
 /// </summary>
 private       int                    _errorCount       ;
 /// <summary>
 /// Only _doObjectBuilderActions reads this field and the three below it.
 /// </summary>
 private       VallaraObjectBuilder       _builder          ;
 private       VallaraBaseObject          _bizlogInstance   ;
 private       VallaraErrorContainer      _errorContainer   ;
 private       bool                   _acceptWarnings   ;

 // Replication Tools
 private bool                               [] _done                    ;
 /// <summary>
 /// The replication fields are set only by the replication constructor and read by _processFile.
 /// </summary>
 private       string                         _fileName                  ;
 private       TextReader                     _rd                        ;
 private       bool                           _resetAll                  ;
 private       VallaraBaseObject.Factory          _class                     ;
 private       VallaraTimestamp                   _serverReplicationStamp    ;
 private       PrinoraReplicationLauncher         _replicationLauncher       ;
 

 /// <summary>
 /// Written from the commit result. Close uses it to choose between releasing the connection and
 /// discarding it.
 /// </summary>
 private       bool                   _commited; 
 /// <summary>
 /// Set to the mapping context's primary object only when builder validation is accepted; otherwise
 /// it stays null, and that is what ExecuteWithResult returns.
 /// </summary>
 private       object                 _result;  

 /// <summary>
 /// Every object passed to AutoLock while a lock manager exists, in call order and with repeats. It
 /// is created lazily and cleared by _autoUnlockAll.
 /// </summary>
 private       VallaraArrayList           _lockedObjects;


 //------------------------------------------------------------------------
 internal VallaraTransaction (VallaraObjectBuilder builder,
                          VallaraBaseObject bizlogInstance,
                          VallaraErrorContainer errorContainer,
                          bool acceptWarnings)
  : this (bizlogInstance.BizlogContext.Cache,
           (VallaraCacheMappingContext)builder.MappingContext)
                                  { _builder        = builder;
                                    // The chained constructor already fixed autoCommit to false,
                                    // options to 0 and the lock owner to this, using the builder's
                                    // mapping context cast to the cache type; only the builder
                                    // inputs are added here.
                                    _bizlogInstance = bizlogInstance;
                                    _errorContainer = errorContainer;
                                    _acceptWarnings = acceptWarnings;
                                    // Clears any earlier result, so ExecuteWithResult returns null
                                    // unless validation succeeds.
                                    Result          = null;
                                  }
 //-------------------------------------------------------------------------
 private VallaraTransaction  (VallaraCache cache, 
                          VallaraLockOwner lockOwner,
                          bool autoCommit, 
                          int options,
                          VallaraBaseMappingContext mappingContext)
  : base(cache.MainManager, mappingContext, !autoCommit) 
                                  { _sqlCnx  = 
                                     autoCommit ? cache.AllocDbConnection() : null;
                                    // In autoCommit mode the connection was allocated above so
                                    // that statements go out as objects are tracked. Otherwise it
                                    // stays null until _dbSyncCommit.
                                    _cache   = cache; 
                                    _autoCommit=autoCommit;  
                                    _options   = options;
                                    // True only in autoCommit mode, because no connection is
                                    // allocated otherwise.
                                    if (_sqlCnx != null)
                                     _sqlCnx.AutoCommit= autoCommit;
                                    // A null owner makes the transaction its own lock owner, so
                                    // AutoLock takes table and object locks itself.
                                    _lockOwner  = lockOwner == null ? this : lockOwner; 
                                    // Left true except while _doObjectBuilderActions runs.
                                    IsRealTransaction= true;


                                  }

 //-------------------------------------------------------------------------
 private VallaraTransaction  (VallaraCache cache, 
                          VallaraLockOwner lockOwner,
                          bool autoCommit, 
                          int options)
  : this(cache,lockOwner, autoCommit, options, null)
                                 { }

 //-------------------------------------------------------------------------
 private VallaraTransaction(VallaraCache cache,
                        VallaraBaseMappingContext mappingContext) 
 : this(cache, null, false, 0, mappingContext)
                                 { } 

 //-------------------------------------------------------------------------
 public VallaraTransaction (VallaraCache cache, bool autoCommit)
 : this(cache, null, 
        autoCommit, 0) { }

 //-------------------------------------------------------------------------
 public VallaraTransaction (VallaraCache cache)
 : this(cache, null, false,0) { }

 //-------------------------------------------------------------------------
 public VallaraTransaction (VallaraCache cache, VallaraLockOwner owner, int options)
  : this(cache, owner,  false,options) { }



 //-------------------------------------------------------------------------
 public VallaraTransaction (VallaraCache cache, VallaraLockOwner owner)
 : this(cache, owner, false, 0) {     }

 //-------------------------------------------------------------------------
 internal VallaraTransaction (VallaraMainManager rootObj) 
  : base (rootObj, true) {

  // Requires the root manager to be a business object, because the cast throws otherwise. The
  // connection stays null, options stay 0 and the transaction owns its locks.
  VallaraBaseObject obj = (VallaraBaseObject)rootObj;
  obj.AssertBizlogLayer();  
  _cache     = obj.BizlogContext.Cache;
  _lockOwner = this;
  IsRealTransaction = true;
 }

 //-------------------------------------------------------------------------
 private VallaraCacheMappingContext _getCacheMappingContext () { 
  // Every tracking and lookup helper depends on the base mapping context being the cache
  // implementation; any other type makes this cast throw.
  return (VallaraCacheMappingContext) MappingContext; }
 
 //-------------------------------------------------------------------------
 public VallaraLockOwner LockOwner {

  // The owner is compared again when locks are released, so changing it after objects were locked
  // changes how _autoUnlock frees them.
  set { _lockOwner = value; }

 }


 //-------------------------------------------------------------------------
 public bool IgnoreVitalLinks {
  // _processFile sets this so that replicated deletes do not cascade to related objects.
  set { _ignoreVitalLinks = value; }
 }

 //-------------------------------------------------------------------------
 public VallaraCache Cache {
  get { return _cache; }
 }

 //------------------------------------------------------------------------
 public bool Tolerant {
  // Equivalent to TolerantRetry: true gives the mask 26 and false clears every flag.
  set { TolerantRetry = value; }
 }

 //------------------------------------------------------------------------
 public bool TolerantRetry {
  // Replaces the whole mask rather than OR-ing into it. Setting false therefore also clears flags
  // that TolerantSkip set.
  set { _options = value ? OptionFlags.TolerantRetry : 0; }
 }

 //------------------------------------------------------------------------
 public bool TolerantSkip {
  // Replaces the whole mask with 21 or with 0, like TolerantRetry.
  set { _options = value ? OptionFlags.TolerantSkip : 0; }
 }

  //-----------------------------------------------------------------------
 private void _tolerantInsert(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand) {
  // Needs an allocated connection, so it runs only during _dbSyncCommit's writes.
  bizlogInstance.AssertBizlogLayer(); 
  // The connection's exception count is captured before the insert, so the fallback branch can
  // restore it before trying the update.
  int saveExceptionCount = _sqlCnx.ExceptionCount;
  try {
   _sqlCnx.Insert(bizlogInstance,preparedCommand);
  }
  catch (Exception e) {
   // With InsertOrSkip the row is dropped: it becomes Forgotten, which _processObject ignores.
   // Otherwise the tolerant path was chosen through InsertOrUpdate; for example, with mask 26, bit
   // 1 is clear, so a failed insert is retried as an update.
   if ((_options & OptionFlags.InsertOrSkip) != 0) {
    _errorCount++;
    bizlogInstance.BizlogContext.TransactionState 
     = VallaraBaseObject.StateEnum.Forgotten;
    // Only the first TransactionErrorLogLimit failures are logged, but every failure is counted.
    // _processObjects logs one summary warning once the limit is passed.
    if (_errorCount <= PrinoraCacheConfigContainer.TransactionErrorLogLimit ) 
    VallaraLog.Error("TOLERANT_INSERT_FAILED",VallaraException.GetFullMessage(e));
   } else {
    _sqlCnx.ExceptionCount = saveExceptionCount; // reset insert exception count.
    try {
     // The retry uses neither the prepared command nor a property mask.
     _sqlCnx.Update(bizlogInstance,null,null);
    } catch (Exception e2) {
     VallaraLog.Error("TOLERANT_INSERT_FAILED",VallaraException.GetFullMessage(e));
     VallaraLog.Error("TOLERANT_INSERT_UPDATE_FAILED",VallaraException.GetFullMessage(e2));
     // Both failures are logged, and the first exception is wrapped so that the commit aborts.
     throw new VallaraException(e, "tolerant insert/update failed");
    }
   }
  }
 }

 //-----------------------------------------------------------------------
 private void _tolerantUpdate(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand, BitArray props) {
  // Mirrors _tolerantInsert: UpdateOrSkip drops the row, and otherwise UpdateOrInsert retries it
  // as an insert.
  bizlogInstance.AssertBizlogLayer(); 
  int saveExceptionCount = _sqlCnx.ExceptionCount;
  try {
   _sqlCnx.Update(bizlogInstance,preparedCommand,props);
  }
  catch (Exception e) {
   if ((_options & OptionFlags.UpdateOrSkip) != 0) {
    _errorCount++;
    bizlogInstance.BizlogContext.TransactionState 
     = VallaraBaseObject.StateEnum.Forgotten;
    if (_errorCount <= PrinoraCacheConfigContainer.TransactionErrorLogLimit ) 
    VallaraLog.Error("TOLERANT_UPDATE_FAILED",VallaraException.GetFullMessage(e));
   } else {
    _sqlCnx.ExceptionCount = saveExceptionCount; // reset update exception count.
    try {
     // Retries the row as an insert, without the prepared command.
     _sqlCnx.Insert(bizlogInstance,null);
    } catch (Exception e2) {
     VallaraLog.Error("TOLERANT_UPDATE_FAILED",VallaraException.GetFullMessage(e));
     VallaraLog.Error("TOLERANT_UPDATE_INSERT_FAILED",VallaraException.GetFullMessage(e2));
     throw new VallaraException(e, "tolerant update/insert failed");
    }
   }
  }
 }

 //-----------------------------------------------------------------------
 private void _tolerantDelete(VallaraBaseObject bizlogInstance, IDbCommand preparedCommand) {
  bizlogInstance.AssertBizlogLayer(); 
  // TryDelete reports failure by its return value instead of throwing. A failed delete is counted
  // and logged, but the commit goes on.
  if (!_sqlCnx.TryDelete(bizlogInstance,preparedCommand)){ 
   _errorCount++;
   // no need to set to forgotten, as it's a deleted one.
   if (_errorCount <= PrinoraCacheConfigContainer.TransactionErrorLogLimit ) {
    string details = "obj=" + bizlogInstance;
    if(preparedCommand != null) details += " cmd " + preparedCommand.CommandText;
    VallaraLog.Error("TOLERANT_DELETE_FAILED",details);
   }
  }
 }

 //-----------------------------------------------------------------------
 private bool _executeBatch( PrinoraContext context, IList<VallaraBaseObject> batchList ) {
  // Returns false when there is nothing to send; the direct-statement paths in _processObject
  // depend on this to decide whether to rethrow.
  if (batchList == null || batchList.Count == 0) return false;
  // Three separate builders let the statements be regrouped by kind whatever order the objects
  // were queued in.
  StringBuilder sbInsert = new StringBuilder(), sbUpdate = new StringBuilder(), sbDelete = new StringBuilder();
  foreach (VallaraBaseObject bizlogInstance in batchList) {
   VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
   // Rows in any other state add no SQL, but they stay in the list until it is cleared.
   switch (bizlogContext.TransactionState) {
    case VallaraBaseObject.StateEnum.Inserted:
     sbInsert.Append(bizlogContext.Factory.SqlGetInsertString( context, _sqlCnx.Dialect, bizlogInstance ));
     sbInsert.Append(_sqlCnx.Dialect.BatchSepator);
     break;
    case VallaraBaseObject.StateEnum.Updated:
     sbUpdate.Append( bizlogContext.Factory.SqlGetUpdateString(_sqlCnx.Dialect, bizlogInstance ));
     sbUpdate.Append(_sqlCnx.Dialect.BatchSepator);
     break;
    case VallaraBaseObject.StateEnum.Deleted:
     sbDelete.Append(bizlogContext.Factory.SqlGetDeleteString(_sqlCnx.Dialect, bizlogInstance ));
     sbDelete.Append(_sqlCnx.Dialect.BatchSepator);
     break;
   }
  }
  // The sent order is all deletes, then all updates, then all inserts. For example, queued insert
  // A, delete B and update C are sent as delete B, update C, insert A, each followed by the
  // dialect's separator.
  sbDelete.Append( sbUpdate );
  sbDelete.Append( sbInsert );
  string batch = sbDelete.ToString();
  PrinoraSqlMonitorService sqlMonitorService = null;
  DateTime? beginTime = null;
  // Timing is recorded only when monitoring is configured and the service is registered. beginTime
  // is set only then, which keeps the .Value read below guarded.
  if (PrinoraCacheConfigContainer.MonitorSqlRequests) {
   sqlMonitorService = PrinoraServiceContainer.Instance.GetService<PrinoraSqlMonitorService>();
   if (sqlMonitorService != null) beginTime = System.DateTime.UtcNow;
  }
  // All statements go out in one ExecuteNonQuery call. If it throws, the list is not cleared and
  // no counters or dirty flags change.
  _sqlCnx.ExecuteNonQuery(batch);
  if (sqlMonitorService != null) sqlMonitorService.Batch.AddStep( beginTime.Value, System.DateTime.UtcNow );
  // After success, pool counters rise per state, and dirty flags are reset for inserted and
  // updated rows; a deleted row has none to reset.
  foreach (VallaraBaseObject bizlogInstance in batchList) {
   VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
   switch (bizlogContext.TransactionState) {
    case VallaraBaseObject.StateEnum.Inserted:
     _sqlCnx.SqlConnectionPool.IncrementInsertCount();
     bizlogContext.ResetDirty();
     break;
    case VallaraBaseObject.StateEnum.Updated:
     _sqlCnx.SqlConnectionPool.IncrementUpdateCount();
     bizlogContext.ResetDirty();
     break;
    case VallaraBaseObject.StateEnum.Deleted:
     _sqlCnx.SqlConnectionPool.IncrementDeleteCount();
     break;
   }
  }
  // Clears the caller's list so that the same rows are never sent twice; the list object is reused
  // for later rows.
  batchList.Clear();
  return true;
 }

 //------------------------------------------------------------------------
 private void _processObject(PrinoraContext context, VallaraBaseObject bizlogInstance, IDbCommand preparedCommand, BitArray props, IList<VallaraBaseObject> batchList, bool bTolerant) {
  // Sends one object's SQL, either directly (with or without a tolerant fallback) or by queueing
  // it in the batch, according to its transaction state.
  bizlogInstance.AssertBizlogLayer();
  VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
  PrinoraSqlMonitorService sqlMonitorService = null;
  DateTime? beginTime = null;
  // Set when the object was only queued. The per-statement monitor step is then skipped, because
  // _executeBatch times the whole batch.
  bool bRequestRunned = false;
  if (PrinoraCacheConfigContainer.MonitorSqlRequests) {
   sqlMonitorService = PrinoraServiceContainer.Instance.GetService<PrinoraSqlMonitorService>();
   if (sqlMonitorService != null) beginTime = System.DateTime.Now;
  }
  switch (bizlogContext.TransactionState) {
   case VallaraBaseObject.StateEnum.Inserted:
    // Missing property values are filled again at write time, whatever path the row takes.
    bizlogContext.FixMissingPropertyValues();
    if (bTolerant) {
     // Queued statements are flushed before the direct tolerant statement, so earlier rows reach
     // the database first.
     _executeBatch(context, batchList);
     _tolerantInsert(bizlogInstance, preparedCommand);
    } else {
     // Queueing happens only when a batch exists and no prepared command was built, which is the
     // useBatch case chosen in _processObjects.
     if (batchList != null && preparedCommand == null) {
      batchList.Add(bizlogInstance);
      bRequestRunned = true;
     } else {
      try {
       _sqlCnx.Insert(bizlogInstance, preparedCommand);
      } catch {
       // A failing direct statement is retried once after pending queued rows have been sent; with
       // nothing pending, the original exception propagates.
       if (!_executeBatch(context, batchList)) throw;
       _sqlCnx.Insert(bizlogInstance, preparedCommand);
      }
     }
    }  
    if (!bRequestRunned && sqlMonitorService != null) sqlMonitorService.Insert.AddStep( beginTime.Value, System.DateTime.Now  );
    break;
   case VallaraBaseObject.StateEnum.Updated:
    if (bTolerant) {
     _executeBatch(context, batchList);
     _tolerantUpdate(bizlogInstance, preparedCommand, props);
    } else {
     if (batchList != null && preparedCommand == null) {
      batchList.Add(bizlogInstance);
      bRequestRunned = true;
     } else {
      try {
       _sqlCnx.Update(bizlogInstance, preparedCommand, props);
      } catch {
       if (!_executeBatch(context, batchList)) throw;
       _sqlCnx.Update(bizlogInstance, preparedCommand, props);
      }
     }
    }
    if (!bRequestRunned && sqlMonitorService != null) sqlMonitorService.Update.AddStep( beginTime.Value, System.DateTime.Now  );
    break;
   case VallaraBaseObject.StateEnum.Deleted:
    // With SQL cascade delete, the database removes cascade-deleted children along with their
    // parent, so no statement is issued. _processObjects also skips these rows earlier.
    if (_cache.UsesSqlCascadeDelete && bizlogInstance.BizlogContext.DeletedByCascade) {
     // nothing to do ... deletion by cascade
     break;
    }

    // Raising this error aborts the whole commit; the message comes from the world's error
    // provider.
    if (bizlogContext.ClonedFrom != null && bizlogContext.ClonedFrom.BizlogContext.TransactionState == VallaraBaseObject.StateEnum.Deleted) {
     // Detection du cumul de supression de la meme instance (ex: Suppression en masse sur des objects type References).
     throw new VallaraException(bizlogInstance.World.ErrorMessageProvider.ObjectDeletedOnServer(bizlogInstance));
    }



    // Unlike insert and update, this path does not flush the pending batch before the tolerant
    // delete.
    if (bTolerant) {
     _tolerantDelete(bizlogInstance,preparedCommand);
    } else {
     if (batchList != null && preparedCommand == null) {
      batchList.Add(bizlogInstance);
      bRequestRunned = true;
     } else {
      try {
       _sqlCnx.Delete(bizlogInstance, preparedCommand);
      } catch {
       if (!_executeBatch(context, batchList)) throw;
       _sqlCnx.Delete(bizlogInstance, preparedCommand);
      }
     }
    }
    if (!bRequestRunned && sqlMonitorService != null) sqlMonitorService.Delete.AddStep( beginTime.Value, System.DateTime.Now  );
    break;
   // Forgotten rows include those skipped by the tolerant helpers.
   case VallaraBaseObject.StateEnum.Forgotten:
    // nothing to do.
    break;
   // Any other state, such as UpToDate, is an internal error when it reaches this point.
   default:
    throw VallaraCore.InternalError("bad transaction state: " + bizlogContext.TransactionState);
  }
  // A batch is sent when it reaches CommitBatchSize; with a size of 100 it goes out as the
  // hundredth row is queued. Only calls that queued a row check this.
  if (bRequestRunned && batchList.Count >= PrinoraCacheConfigContainer.CommitBatchSize) {
   _executeBatch(context, batchList);
  }
 }

 // get list of metaclasses (allocated with the sequences) to lock
 //----------------------------------------------------------
 private VallaraArrayList _getSyncList(ref Dictionary<VallaraBaseObject, VallaraBaseObject.StateEnum> currentStatusByInstance, 
    bool lockSequences) {

  // Builds the list of class maps to lock, and records each modified object's state before commit
  // for the AfterCommit calls in TryExecute.
  IEnumerable modified = _getCacheMappingContext().ModifiedObjects;
  VallaraArrayList syncList = new VallaraArrayList();

  // With nothing tracked, the empty list means no class-map locks are taken.
  if (modified == null) return syncList;

  foreach (VallaraBaseObject bizlogInstance in modified) {
   VallaraClassMap cm = bizlogInstance.BizlogContext.ClassMap;
   // Each class map appears once, and _commit locks the entries in list order.
   syncList.AddSortedIfNew (cm);
   // Captured now because commit processing can change the state; TryExecute later passes this
   // earlier value to AfterCommit.
   currentStatusByInstance[bizlogInstance] = bizlogInstance.BizlogContext.TransactionState;
  }
  VallaraSequenceManagerObject seqMgr = _cache.SequenceManager;
  // The sequence table's class map joins the list only when sequences were popped, so their write
  // is serialized under the same locks.
  if (lockSequences)  syncList.AddSortedIfNew(
                       _cache.GetClassMap(_cache.World.SequenceManagerFactory.SequenceFactory));
  return syncList;
 }

 //----------------------------------------------------------
 private bool _commit (VallaraArrayList syncList, int index, out bool performAfterCommits,
                       VallaraArrayList modifiedSequences) {
  // In auto-commit mode every statement was already committed as it was issued and no object was
  // tracked, so no after-commit hooks run; the popped sequences go back to be written by a later commit.
  if (_autoCommit) { if (modifiedSequences != null) _cache.SequenceManager.PushModifiedSequences(modifiedSequences); performAfterCommits = false; return true; }
  // Each recursion level holds one class map's sync root for the rest of the commit. With [A, B],
  // it locks A, then B, commits, then unlocks B, then A, including when an exception unwinds.
  if (index < syncList.Count) { 
   VallaraClassMap cm = (VallaraClassMap) syncList[index];
   using (new PrinoraLocker(cm.DbSyncRoot, true, true)) {
    return _commit(syncList, index+1, out performAfterCommits, modifiedSequences);
   } 
  } else 
   return _dbSyncCommit(out performAfterCommits, modifiedSequences);
 }

 //----------------------------------------------------------
 private void Reset () {
  // Clears the mapping context's tracked state, then rolls back and releases the connection.
  // Setting it to null makes the next _dbSyncCommit allocate a connection again, and therefore
  // write the objects again.
  _getCacheMappingContext().Reset(); 
  // avoid to reset _sqlCnx
  if (_sqlCnx != null) { 
   _sqlCnx.Rollback ();
   _sqlCnx.Release (); 
   _sqlCnx = null;
  }
 }

 //----------------------------------------------------------
 public int ObjectCount { get { return _getCacheMappingContext().ModifiedObjects.Count; } }
 
 //----------------------------------------------------------
 private void _prepareCommand(PrinoraContext context, IDbCommand command, 
                             VallaraBaseObject.Factory factory,
                             VallaraBaseObject.StateEnum state, 
                             BitArray modifiedProps) {

// Only the three write states have a prepared form; the modified-property mask is used only for
// updates.
switch (state) {
 case VallaraBaseObject.StateEnum.Inserted:
  factory.SqlPrepareInsert(context,_sqlCnx.Dialect, _cache, command);
   break;
 case VallaraBaseObject.StateEnum.Updated:
  factory.SqlPrepareUpdate(context, _sqlCnx.Dialect,_cache, command, modifiedProps); 
   break;
 case VallaraBaseObject.StateEnum.Deleted:
  factory.SqlPrepareDelete(context, _sqlCnx.Dialect,_cache, command); 
   break;
 default:
   throw new VallaraException("bad state: " + state);
 }

} 

 //------------------------------------------------------------------------

 // ReplicationTools
 //#############################################################################################################
 public   VallaraTransaction(VallaraCache cache,
                         PrinoraReplicationLauncher launcher,
                         VallaraBaseObject.Factory cls,
                         bool[] done,
                         String fileName,
                         TextReader rd,
                         bool resetAll,
                         VallaraTimestamp serverReplicationStamp,
                         bool stamped)
 : this (cache, resetAll) { 
  // Chains with autoCommit equal to resetAll, so a full reset writes each row as soon as Insert is
  // called, and ResetTable's assertion holds.
  _class                  = cls       ;
  _done                   = done      ;
  _fileName               = fileName  ;
  _rd                     = rd        ;
  _resetAll               = resetAll  ;
  _serverReplicationStamp = serverReplicationStamp;
  _replicationLauncher    = launcher  ;
  // Routes _doActions to the file-parsing path.
  _trMode              = VallaraTransactionMode.ReplicationFile;
 }

 
 //-----------------------------------------------------------------------------
 private void _doActions () {

  // Any mode other than ReplicationFile runs the builder path.
  if (_trMode == VallaraTransactionMode.ReplicationFile)
   _doReplicationActions();
  else if (_trMode == VallaraTransactionMode.ObjectBuilder)
     _doObjectBuilderActions();
     else _doObjectBuilderActions();

 }

 //-------------------------------------------------------------------------
 private void _doReplicationActions() {
  // A false result, meaning the launcher was killed, cancels the transaction; TryExecute then
  // pushes the sequences back and commits nothing.
  try {
   if (!_processFile()) Cancel();
  } catch(Exception ex) {
   throw new VallaraException(ex, "Exception while processing: " + _fileName);
  }
 }

 //-------------------------------------------------------------------------
 private bool _processFile () {

   // Replicated deletes skip relationship cascades, and failed rows are retried as the opposite
   // operation when configuration allows it.
   IgnoreVitalLinks  = true;
   if (PrinoraCacheConfigContainer.AllowsTolerantTransactions) Tolerant = true;
   // For a non-precious class, a full reset first drops and recreates the table, which needs the
   // autoCommit connection.
   if (_resetAll && !_class.IsPrecious) ResetTable (_class);
   // Parses file then adds to the transaction
   String s ;
   // Each line holds one serialized object; reading stops at end of file or when the launcher is
   // killed.
   while ((s = _rd.ReadLine()) != null && !_replicationLauncher.IsKilled) {
    try {
     VallaraBaseObject bizlogInstance = _class.DeserializeValues (Cache, null,s);
     // After a reset the table is empty, so every row is inserted.
     if (_resetAll) {
      try {
       Insert(bizlogInstance);
      } catch(VallaraException e) { 
       if (_class.IsPrecious) { // actually this will never happen
        // do not replace a precious-tagged object 
        // when resetting... 
       } else
        throw e;
      }
     } else {
      // In incremental mode, a LongAgo creation stamp marks a deletion. A creation stamp later
      // than the server's replication stamp means a new row to insert, and anything else is an
      // update. For example, with server stamp T, a row created after T compares below zero and is
      // inserted.
      if (bizlogInstance.CreationTimestamp.Equals(VallaraTimestamp.LongAgo)) {
       Delete(bizlogInstance);
      } else if (_serverReplicationStamp.CompareTo(bizlogInstance.CreationTimestamp) < 0) {
       Insert(bizlogInstance); 
      } else {
       Update(bizlogInstance);
      } 
     }
    } catch (Exception ex) {
     throw  new VallaraException(ex, "error while processing file: " + _fileName);
    }
    // In incremental mode, processing stops at every TransactionCutoff rows; with a cutoff of
    // 1000, it returns after rows 1000, 2000 and so on, so each chunk commits on its own and
    // _done[0] stays false.
    _replicationLauncher.IncrementProcessedCount();
    if (!_resetAll && _replicationLauncher.ProcessedCount % PrinoraCacheConfigContainer.TransactionCutoff == 0) {
     return (!_replicationLauncher.IsKilled);
    }
   } // while

   // Reached when the loop ends, either at end of file or because the launcher was killed; the
   // return value tells these two cases apart.
   _done[0] = true;
   return (!_replicationLauncher.IsKilled);
 }

 /// <summary>called by _doActiosn, used by ObjectBuilder, erase errorcontainer,calls transaction_scope, builds result
 /// if no errors, where errors constructed from business rules</summary>
 //--------------------------------------------------------------------------
 private void _doObjectBuilderActions()
 {
    // An offline cache cannot commit, so an error is recorded and the transaction is cancelled
    // before any validation.
    if (Cache.IsOffLine) 
     { _errorContainer.AddError(VallaraMetaStringsBase.CantCommitTransactionIntoOffLineCache);
       Cancel();
       return;
     }
 
  // Cleared for the length of validation and set back at the end of this method.
  IsRealTransaction = false;
  VallaraCacheMappingContext mappingContext = 
   VallaraBaseObject.GetCacheMappingContext(_builder);
  VallaraTransactionScope scope = _bizlogInstance.Context.ScopeToUse;
  using(PrinoraContext context = PrinoraContext.FromScope(scope)) {
  List<VallaraBaseObject> historizedList = new List<VallaraBaseObject>();
  // For each modified object, historized ones are cloned and gathered for the later historization
  // run. A new clone whose deleted historized predecessor can be found resurrects that record.
  foreach (VallaraBaseObject bizlogInstance in mappingContext.ModifiedObjects) { 
   VallaraBaseObject.BizlogContextClass currentContext = bizlogInstance.BizlogContext;
   if (currentContext.SupportsHistorization) {
    historizedList.Add(bizlogInstance);
    VallaraBaseObject history = (VallaraBaseObject) Clone(bizlogInstance);
    VallaraBaseObject.BizlogContextClass historyContext = history.BizlogContext;
    if (historyContext.IsNew && historyContext.SupportsHistorization) {
     VallaraBaseObject deleted = historyContext._lookupDeletedHistorizedObject(context);
     if (deleted != null) {
      historyContext._resurrectDeletedHistorizedObject(deleted);
      historizedList.Remove(history);
     }
    }
   }
   // Collects the primary-key properties still holding their domain's PK default value;
   // enum-domain properties are never checked.
   List<VallaraProperty> testEmpty = new List<VallaraProperty>();
   foreach(VallaraProperty property in bizlogInstance.GetFactory().PrimaryKey.Properties) {
    object pkValue = currentContext.GetPropertyValue(context, property);
    VallaraDomain domain = property.RawDomain;
    if (domain is Valdera.Kernel.Domains.VallaraCSharpEnum.Domain || domain is VallaraEnum.Domain) continue;
    object domainDefaultValueForPK = VallaraBaseObject.BizlogContextClass.GetDomainDefaultValueForPK(domain);
    if (domain.CompareValues(pkValue, domainDefaultValueForPK) == 0) testEmpty.Add(property);
   }
   // Errors are reported only when every key property is at its default. For example, for a key
   // (Id = 0, Code = default), both are reported; if one is set, nothing is. A key with an enum
   // property never reaches the count and is never reported.
   if (testEmpty.Count == bizlogInstance.GetFactory().PrimaryKey.Properties.Length) {
    foreach(VallaraProperty property in testEmpty) {
     _errorContainer.AddError(bizlogInstance, property, _bizlogInstance.World.ErrorMessageProvider.PKPropertyHasItsDefaultValue(_bizlogInstance,property));
    }
   }
  }

  // PrepareForCommit and historization run only when the errors found so far are accepted; the
  // container is checked again after them.
  bool isCancelled = !_errorContainer.IsAccepted(_acceptWarnings);
  if (!isCancelled) {
   VallaraBaseObject primaryObject = (VallaraBaseObject) mappingContext.PrimaryObject;
   if (primaryObject != null) primaryObject.PrepareForCommit(_errorContainer);
   foreach (VallaraBaseObject historized in historizedList) historized.BizlogContext._runHistorizationProcess(context);
   isCancelled = !_errorContainer.IsAccepted(_acceptWarnings);
  }
  // On success the primary object becomes the result returned by ExecuteWithResult.
  if (isCancelled) Cancel(); else Result = mappingContext.PrimaryObject ;
  IsRealTransaction = true;
  }
 }

 //----------------------------------------------------------
 private bool _processObjects(PrinoraContext context, VallaraBaseObject.Factory factory, IEnumerable modified, List<VallaraBaseObject> batchList, VallaraHashtable preparedCommands) {

  // updated properties of updated objects are the same for all objects
  BitArray modifiedProps = null;
  // Writes the objects of one factory. The prepared-command cache is shared across factories by
  // the caller, while modifiedProps is computed once for this factory.
  VallaraCacheMappingContext mappingContext = _getCacheMappingContext();

  try {
  foreach (VallaraBaseObject bizlogInstance in modified) {

   VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
   // Rows removed by SQL cascade delete skip both the conflict check and the write.
   if (_cache.UsesSqlCascadeDelete && bizlogInstance.BizlogContext.DeletedByCascade) continue;

   // check for optimistic conflicts
   //----------------------------------
   if (!bizlogContext.CheckConflicts(context,_errorContainer)) {

    // the before-images do not exist: the server has lost the class
    // info and we cannot detect if the versions are identicial...
    // (e.g. a !deleted with an object not in the cache...)
    // so we choose a "golden rule" deciding that prevents from commiting
    // 
    if (bizlogContext.BeforeUpdates == null) return false;
 
    // throw expection (transaction is thus aborted)
    throw new VallaraException(VallaraMetaStrings
                            .CommitRaceCondition(bizlogInstance),
                            new VallaraLockManager.ErrorInfo(VallaraLockManager.ErrorCode.Conflict, 
                                                         null, bizlogInstance)); 
   }

   VallaraBaseObject.StateEnum state = bizlogContext.TransactionState;

   IDbCommand preparedCommand = null;
   bool useBatch = false;
   bool tolerant = false;

   // The tolerant path is taken when the flag bit for this state is set; for example, mask 26 on
   // an update gives 26 & (4 | 8) = 8. Otherwise a batch is used when one exists, and, for inserts
   // and updates, only when the factory is not FatWeigthCommit.
   if (state == VallaraBaseObject.StateEnum.Updated) {
    if ((_options & (OptionFlags.UpdateOrSkip|OptionFlags.UpdateOrInsert)) != 0) tolerant = true;
    else if (batchList != null && !factory.FatWeigthCommit) useBatch = true;
   } else if (state == VallaraBaseObject.StateEnum.Deleted) {
    if ((_options & OptionFlags.DeleteOrSkip) != 0) tolerant = true;
    else if (batchList != null) useBatch = true;
   } else if (state == VallaraBaseObject.StateEnum.Inserted) {
    if ((_options & (OptionFlags.InsertOrSkip|OptionFlags.InsertOrUpdate)) != 0) tolerant = true;
    else if (batchList != null && !factory.FatWeigthCommit) useBatch = true;
   }

   // Direct statements reuse one prepared command per key built from the factory name, a slash and
   // the state. The caller disposes the commands when the commit ends.
   if (!useBatch) {
    string key = factory.Name + "/" + state;
    preparedCommand = (IDbCommand) preparedCommands[key];
    if (preparedCommand == null) {
     // The mask is computed for the first updated row without a cached command and then reused for
     // the rest of this factory.
     if (state == VallaraBaseObject.StateEnum.Updated && modifiedProps == null)
      modifiedProps = mappingContext.GetModifiedProperties(factory); 
     preparedCommand = _sqlCnx.CreateCommand();
     _prepareCommand (context, preparedCommand, factory, 
                     state, modifiedProps);
     preparedCommands[key] = preparedCommand;
    }
   }

   _processObject(context, bizlogInstance, preparedCommand, modifiedProps, batchList, tolerant);
  }
  } finally {
   // A single summary warning covers the failures beyond the per-row log limit, even when the loop
   // throws.
   if (_errorCount > PrinoraCacheConfigContainer.TransactionErrorLogLimit)
    VallaraLog.Warning("TRANSACTION_ERRORS", _errorCount + " errors during transaction");
  }
  // Returns false only for a conflict with no before-images; any other conflict throws.
  return true;
 }

 //----------------------------------------------------------
 private bool _dbSyncCommit(out bool performAfterCommits, VallaraArrayList modifiedSequences) {

  // With a distributed cache, conflicts are checked before any SQL. Rejected errors return false
  // with a default global message, which leads TryExecute to reset and retry.
  if (Cache.UseDistributedCache) {
   _getCacheMappingContext().SyncCheckDistributedConflicts(_errorContainer);

   if (!_errorContainer.IsAccepted(_acceptWarnings)) {
    if (string.IsNullOrEmpty(_errorContainer.GlobalMessage)) _errorContainer.GlobalMessage = "Errors occurs during commit (distributed conflict)";
    performAfterCommits = false;
    return false;
   }
  }

  // Becomes true when this call allocates the connection, which is also the only case in which
  // objects are written here; in autoCommit mode the statements were already sent.
  bool connectionCreated = false;
  IEnumerable list = _getCacheMappingContext().ModifiedObjects;
  Dictionary<VallaraBaseObject.Factory, List<VallaraBaseObject>> objectsByFactory = _getCacheMappingContext().ModifiedObjectsByFactory;
  if (_sqlCnx == null) {
   connectionCreated = true;
   _sqlCnx = _cache.AllocDbConnection();
   _sqlCnx.AutoCommit = _autoCommit;
   // The builder's mapping context receives the connection before any row is written.
   if (_builder != null && _builder.MappingContext is VallaraCacheMappingContext) {
    VallaraCacheMappingContext mappingContext = (VallaraCacheMappingContext) _builder.MappingContext;
    mappingContext.CommitHook(_sqlCnx);
   }
   List<VallaraBaseObject> batchList = null;
   // Batching needs both dialect support and a positive CommitBatchSize; otherwise every row is a
   // direct statement.
   if (_sqlCnx.Dialect.BatchSupport && PrinoraCacheConfigContainer.CommitBatchSize > 0) batchList = new List<VallaraBaseObject>();
   VallaraHashtable preparedCommands = new VallaraHashtable();
   try {
    using (PrinoraContext context = PrinoraContext.FromMainManager(_cache.MainManager)) {
     foreach (KeyValuePair<VallaraBaseObject.Factory, List<VallaraBaseObject>> pair in objectsByFactory) {
      // Returning early leaves the connection open and uncommitted; the finally block still
      // disposes the commands, and TryExecute's Reset rolls back.
      if (!_processObjects(context, pair.Key, pair.Value, batchList, preparedCommands)) {
          performAfterCommits = false;
          return false;
         }
      }
     // manage last batch
     if (batchList != null && batchList.Count > 0) _executeBatch(context, batchList);
    }
   } finally {
    // free prepared commands
    foreach (IDbCommand cmd in preparedCommands.Values) {
     // The prepared commands are disposed on every exit, including exceptions.
     cmd.Dispose();
    }
   }
   // Popped sequences are written on the same connection, so they commit atomically with the rows.
   if (modifiedSequences != null && modifiedSequences.Count > 0) 
    _cache.SequenceManager.CommitModifiedSequences(_sqlCnx, modifiedSequences);
  }

  // On a connection allocated earlier in autoCommit mode, this commits without having written
  // anything here.
  _sqlCnx.Commit();

  // One tick per commit, applied to every class map updated below.
  long tick = _cache.NextCommitTick();

  // The cached class maps are refreshed only after the database commit has succeeded.
  if (list != null) {
   using (PrinoraContext context = PrinoraContext.FromScope(null)) {
   foreach (KeyValuePair<VallaraBaseObject.Factory, List<VallaraBaseObject>> pair in objectsByFactory) {
    VallaraBaseObject.Factory factory = pair.Key;
    List<VallaraBaseObject> objects = pair.Value;
    VallaraClassMap cm = _cache.GetClassMap(factory);
    cm.CommitObjects(context, objects, tick);
   }
   }
  }

  // After-commit hooks run only when this call allocated the connection and wrote the rows itself.
  performAfterCommits = connectionCreated;
  return true;
 }

 //----------------------------------------------------------
 public void Close() {
  // An uncommitted transaction on a manual connection is discarded, and the caller's stack is
  // logged at debug level. A committed one has AutoCommit restored before release, so the pooled
  // connection goes back in its default mode.
  if (_sqlCnx != null) {
    if (!_commited && !_autoCommit) {
     VallaraLog.Debug ("VallaraTransaction::Close (uncomitted transaction) : " + 
                   Environment.StackTrace);
     _sqlCnx.Discard();
     _sqlCnx = null;
    } else {
     if (!_autoCommit)
      _sqlCnx.AutoCommit= true;
     _sqlCnx.Release (); 
     _sqlCnx = null;
    }
  }
  // Locks are released even when there was no connection.
  _autoUnlockAll();
 }

 //----------------------------------------------------------
 public void ResetTable(VallaraBaseObject.Factory factory) {
  // Requires the autoCommit connection; drops the table if it exists, then recreates it.
  VallaraCore.Assert(_sqlCnx != null && _autoCommit);
  if (_sqlCnx.HasTable(_cache,factory)) PrinoraSqlSchemaUpgrader.DropTable(_sqlCnx,_cache,factory); 
  PrinoraSqlSchemaUpgrader.CreateTable(_sqlCnx,_cache,factory);
 }

 //-------------------------------------------------------------------------
 public sealed override void Update(VallaraTransactable obj) { 
  // Both generic overrides track through the mapping context and then lock, in that order.
  MappingContext.Update(obj);

  AutoLock(obj);
 }

 //-------------------------------------------------------------------------
 internal sealed override void Delete(PrinoraContext context, VallaraTransactable transactable, VallaraTransactable nextTransactable, bool skipHistoryManagement) { 
  MappingContext.Delete (context, transactable, nextTransactable, skipHistoryManagement);
  AutoLock(transactable);
 }

 //-------------------------------------------------------------------------
 public void Update (VallaraBaseObject bizlogInstance) {
  // Tracks the object as Updated and locks it; an autoCommit connection sends the update at once.
  bizlogInstance.AssertBizlogLayer();
  VallaraCachePerfMonitor.EnterProcess("Cache.Transations.TransactionUpdate");
  _getCacheMappingContext().TrackObject(bizlogInstance, 
                    VallaraBaseObject.StateEnum.Updated);

  AutoLock(bizlogInstance);

  if (_sqlCnx != null) 
   _sqlCnx.Update(bizlogInstance);
  VallaraCachePerfMonitor.LeaveProcess("Cache.Transations.TransactionUpdate");
 }

 //-------------------------------------------------------------------------
 public void Insert (VallaraBaseObject bizlogInstance) {
  // Unlike Update and Delete, Insert tracks the row without passing it to AutoLock.
  bizlogInstance.AssertBizlogLayer();
  VallaraBaseObject.BizlogContextClass bizlogContext = bizlogInstance.BizlogContext;
  VallaraCachePerfMonitor.EnterProcess("Cache.Transations.TransactionInsert");
  // Missing values are filled before tracking, and _processObject fills them again at write time.
  bizlogContext.FixMissingPropertyValues(); 
  _getCacheMappingContext().TrackObject(bizlogInstance, VallaraBaseObject.StateEnum.Inserted);

  if (_sqlCnx != null) _sqlCnx.Insert(bizlogInstance);
  VallaraCachePerfMonitor.LeaveProcess("Cache.Transations.TransactionInsert");
 }

 //-------------------------------------------------------------------------
 public void Delete(VallaraTransactable obj, bool cascade, bool skipHistoryManagement) {
  // Deletes an object, or a clone owned by this transaction, and cascades to relationship objects
  // the first time the object is deleted.
  VallaraCachePerfMonitor.EnterProcess("Cache.Transations.TransactionDelete");
  using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
  // An object built by another builder is swapped for this transaction's clone before anything
  // changes.
  if (obj.ObjectBuilder != null && obj.ObjectBuilder != this) obj = _getCacheMappingContext().Clone(context, obj);
  VallaraBaseObject bizlogInstance = (VallaraBaseObject) obj ;
  bizlogInstance.AssertBizlogLayer();
  // The state is captured before deletion, so relationship cascades run only if the object was not
  // already Deleted.
  VallaraBaseObject.StateEnum stateEnum =  bizlogInstance.BizlogContext.TransactionState;
  _getCacheMappingContext().Delete(context, obj, skipHistoryManagement);
  AutoLock(obj); 
  // The flag lets the commit skip this row when the database cascades the delete itself.
  if (cascade) bizlogInstance.BizlogContext.DeletedByCascade = true;
  if (stateEnum != VallaraBaseObject.StateEnum.Deleted) {  
   if (!_ignoreVitalLinks) {
    bizlogInstance.DeleteRelationshipObject (this);
   }
  }

  if (_sqlCnx != null) _sqlCnx.Delete(bizlogInstance);
  }
  VallaraCachePerfMonitor.LeaveProcess("Cache.Transations.TransactionDelete");
 }

 //-------------------------------------------------------------------------
 public void Delete (VallaraBaseObject bizlogInstance) {
  // Keeps history management.
  bizlogInstance.AssertBizlogLayer();
  Delete(bizlogInstance, false);
 }

 //-------------------------------------------------------------------------
 public void Delete (VallaraBaseObject bizlogInstance, bool skipHistoryManagement) {
  bizlogInstance.AssertBizlogLayer();
  VallaraTransactable cloned;
  // A cached instance is replaced by this transaction's clone; an uncached one is used as it is.
  // Cascade is always passed as false here.
  if (bizlogInstance.BizlogContext.IsCached) {
   using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
     cloned = _getCacheMappingContext().Clone(context, bizlogInstance);
   }
  } else 
   cloned = bizlogInstance ;
  Delete(cloned, false, skipHistoryManagement);
 }

 //-------------------------------------------------------------------------
 public void Delete (ICollection col, bool cascade) {
  // A null collection does nothing; every element must be a VallaraBaseObject, or the foreach cast
  // throws.
  if (col == null) return;
  foreach (VallaraBaseObject obj in col) Delete(obj,cascade, false);
 }

 //-------------------------------------------------------------------------
 public void Delete (ICollection col) {
  Delete(col, false);
 }


 //-------------------------------------------------------------------------
 public VallaraBaseObject Create (string className) {
  // The new object is not tracked; it reaches the database only through a later Insert.
  return _cache.CreateObject(className);
 }

 //-------------------------------------------------------------------------
 public VallaraBaseObject Create(VallaraBaseObject.Factory factory) {
  // Builds the instance on the cache's main manager and initializes it against the cache, without
  // tracking it.
  VallaraBaseObject obj = factory.NewInstance( _cache.MainManager);
  obj.Init(_cache,null);
  return obj; 
 }

 //-------------------------------------------------------------------------
 public void Cancel() { _cancelled=true; }

 //-------------------------------------------------------------------------
 private bool _retryExecute (VallaraArrayList syncList,
                             int index, out bool performAfterCommits,
                             VallaraArrayList modifiedSequences) {
  // Same recursive locking as _commit, but with the one-argument locker. With every lock held it
  // reruns _doActions and commits; a second failed commit throws.
  if (index < syncList.Count) { 
   VallaraClassMap cm = (VallaraClassMap) syncList[index];
   using (new PrinoraLocker(cm.DbSyncRoot)) {
    return _retryExecute(syncList, index+1, out performAfterCommits, modifiedSequences);
   } 
  } else {
    _doActions();
    if (_cancelled) { 
     if (modifiedSequences != null) _cache.SequenceManager.PushModifiedSequences(modifiedSequences);
     performAfterCommits = false;
     return false;
    }
    _commited = _dbSyncCommit (out performAfterCommits, modifiedSequences);
    // A commit that used tolerant fallbacks still returns false.
    if (_commited) return _errorCount == 0;
    else throw new VallaraException("transaction exclusive mode retry failed!");
  }
 }


 //------------------------------------------------------------------------
 public bool TryExecute() {
  // Read-only caches are rejected before any sequence is popped.
  if (_cache.IsReadOnly) {
    throw new VallaraException(VallaraMetaStrings.CannotCommitIntoReadOnlyCache);
  }

  bool performAfterCommits = false;
  Dictionary<VallaraBaseObject, VallaraBaseObject.StateEnum> currentStatusByInstance = 
   new Dictionary<VallaraBaseObject, VallaraBaseObject.StateEnum>();

  VallaraArrayList modifiedSequences = null;
  // Sequences are popped up front, and every path that ends without a commit pushes them back:
  // cancellation, an exception or a rejected validation.
  if (_cache.SequenceManager != null)
   modifiedSequences = _cache.SequenceManager.PopModifiedSequences();
  try {
   _doActions();
   if (_cancelled) { if (modifiedSequences != null) _cache.SequenceManager.PushModifiedSequences(modifiedSequences); return false; }
   // The sequence class map is locked only when some sequences were actually popped.
   VallaraArrayList syncList = _getSyncList(ref currentStatusByInstance, 
                                        (modifiedSequences != null && modifiedSequences.Count > 0));
   _commited = _commit(syncList,0, out performAfterCommits, modifiedSequences);

   // True means committed with no tolerant failures; false here, after a commit, means rows were
   // skipped or retried.
   if (_commited) return _errorCount== 0;
   VallaraLog.Warning("TRANSACTION_RETRY", "retrying transaction in exclusive mode"); 

   // Tracked state and the connection are dropped, so the retry starts again from _doActions.
   Reset();
   // retry with global sync lock
   return _retryExecute(syncList, 0, out performAfterCommits, modifiedSequences);
  } catch(Exception e) {
   // The sequences return to the manager before the exception propagates.
   if (modifiedSequences != null) _cache.SequenceManager.PushModifiedSequences(modifiedSequences);
   throw e;
  } finally {
   // Close runs first, releasing locks and the connection. The hooks then receive the states
   // recorded by _getSyncList before commit.
   Close();
   if (performAfterCommits) {
    foreach (VallaraBaseObject bizlogInstance in _getCacheMappingContext().ModifiedObjects) 
     bizlogInstance.AfterCommit(currentStatusByInstance[bizlogInstance]);
   }
  }
 }

 //-------------------------------------------------------------------------
 public void Execute() { TryExecute(); }

 //-------------------------------------------------------------------------
 private object Result { set { _result = value; } }

 //-------------------------------------------------------------------------
 public object ExecuteWithResult () { Execute(); return _result; }

 //-------------------------------------------------------------------------
 protected internal override void AutoLock (VallaraTransactable obj) {

  // Without a lock manager nothing is locked or recorded.
  VallaraLockManager lm = _cache.LockManager;
  if (lm == null) return;

  VallaraBaseObject bizlogInstance = (VallaraBaseObject) obj ;
  bizlogInstance.AssertBizlogLayer();
  VallaraBaseObject.Factory factory = bizlogInstance.GetFactory();

  // When the transaction owns its locks, it auto-locks the table in ManualMultiple mode and locks
  // the cached current object. An outside owner is only checked for permission.
  if (_lockOwner == this) {
   lm.AutoLockTable   (factory, this, VallaraLockManager.ModeEnum.ManualMultiple);
   lm.LockObject      (factory, _lockOwner, VallaraLockManager.OperationEnum.Lock,
                          bizlogInstance.BizlogContext.CurrentInCache);
  } else 
   lm.VerifyLockAllowed (factory, _lockOwner, 
                         bizlogInstance.BizlogContext.CurrentInCache) ;
 
  // The object is recorded once per call, so an object updated twice is released twice by
  // _autoUnlockAll.
  if (_lockedObjects == null) _lockedObjects = new VallaraArrayList();
  _lockedObjects.Add(obj);
 }

 //-------------------------------------------------------------------------
 private void _autoUnlock(VallaraBaseObject bizlogInstance) {
  // Uses the owner at release time: the transaction's own locks are freed through the table
  // auto-unlock, and an outside owner's object lock is released.
  VallaraLockManager lm = _cache.LockManager;

  if (lm == null) return;
  
  if (_lockOwner == this)
   lm.AutoUnlockTable(bizlogInstance.GetFactory(), this);
  else
   lm.UnlockObject(bizlogInstance.GetFactory(), _lockOwner, 
                   bizlogInstance.BizlogContext.CurrentInCache);
 }

 //-------------------------------------------------------------------------
 private void _autoUnlockAll() {
  // Releases in recording order, then drops the list, so a second Close releases nothing more.
  if (_lockedObjects == null) return;
  for (int i = 0; i < _lockedObjects.Count; i++)
   _autoUnlock((VallaraBaseObject) _lockedObjects[i]);
  _lockedObjects = null;
 }

 //-----------------------------------------------------------------------
 public override string ToString() { return "transaction"; }

 //-----------------------------------------------------------------------
 public string SessionId { get { return "transaction"; } }


 //-----------------------------------------------------------------------
 private static VallaraBaseObject _filter ( PrinoraContext context, VallaraIndex index,
                                        VallaraBaseObject.PositionEnum position, 
                                        object[] keyValues,
                                        VallaraBaseObject trObj, VallaraBaseObject obj) {
  // Chooses between the current candidate obj and the pending object trObj for an index lookup,
  // returning whichever the position operator favours.
  VallaraBaseObject result;
  // A pending object of a class outside the index's declaring type never replaces the candidate.
  if (!index.DeclaringClass.Type.IsAssignableFrom(trObj.GetFactory().Type))
   result = obj;
  else {
  // comp compares trObj's key with the search key prefix; its sign decides whether trObj lies on
  // the side the operator accepts.
  int comp = index.ComparePartialKeys( index.GetObjectKeyValues(context, trObj),
                                       keyValues);
  // For the Less cases trObj wins only when it sorts after the current candidate, and for the
  // Greater cases only when it sorts before it. For example, with GreaterOrEqual, search key 10,
  // trObj 12 and obj 15, comp > 0 and CompareObjects(12, 15) < 0, so trObj wins.
  switch(position.Operator) {
   case Valdera.Kernel.DB.FactoryLookupOperation.LessOrEqual:  
    result = (comp>=0 ||
       (obj !=null && index.CompareObjects(trObj,obj)<=0)) 
       ? obj : trObj; break;
   case Valdera.Kernel.DB.FactoryLookupOperation.Less:           
    result = (comp>0 ||
       (obj !=null && index.CompareObjects(trObj,obj)<=0)) 
       ? obj : trObj; break;
   case Valdera.Kernel.DB.FactoryLookupOperation.GreaterOrEqual:  
    result = (comp<=0 ||
       (obj !=null && index.CompareObjects(trObj,obj)>=0)) 
       ? obj : trObj; break;
   case Valdera.Kernel.DB.FactoryLookupOperation.Greater:           
    result = (comp<0 ||
       (obj !=null && index.CompareObjects(trObj,obj)>=0)) 
       ? obj : trObj; break;
   // First accepts trObj only on an exact prefix match; otherwise the candidate, possibly null, is
   // kept.
   case Valdera.Kernel.DB.FactoryLookupOperation.First:          
    result = comp == 0 ? trObj : obj; break;
   default: throw new VallaraException("bad position: " + position);
  }
 }
 return result;
 } 

 //-----------------------------------------------------------------------
 private static bool _mayFilter (VallaraBaseObject trObj) {
 // Only Inserted or Updated pending objects can override a lookup; null, Deleted and Forgotten
 // ones are ignored.
 if (trObj != null) {
  VallaraBaseObject.StateEnum state = trObj.BizlogContext.TransactionState;
  if (state == VallaraBaseObject.StateEnum.Inserted) return true;
  else if (state == VallaraBaseObject.StateEnum.Updated) return true;
 }
 return false;
 }

 //-----------------------------------------------------------------------
 public VallaraBaseObject FilterObject(VallaraBaseObject obj, VallaraIndex index,
                                   VallaraBaseObject.PositionEnum position, 
                                   object[] keyValues) {
  // Overlays this transaction's pending changes on a single index lookup result, using the
  // result's manager for the context when there is one.
  using (PrinoraContext context = PrinoraContext.FromMainManager(obj != null ? obj.MainManager : _cache.MainManager)) {
  if (obj != null) { 
    // The transaction's own copy replaces obj when pending; if that copy is Deleted, the lookup
    // yields null.
    VallaraBaseObject trObj = _getCacheMappingContext().LookupClone(context, obj);
    if (_mayFilter(trObj)) obj = trObj;
    if (trObj != null && 
     trObj.BizlogContext.TransactionState == VallaraBaseObject.StateEnum.Deleted) 
     return null;
 
    // For First, an existing result is final once its pending copy has been substituted.
    if (obj != null && position.Operator == Valdera.Kernel.DB.FactoryLookupOperation.First) return obj;
  }

  {
   // Every pending inserted or updated object then competes with the candidate; First returns the
   // first match.
   IEnumerable col = _getCacheMappingContext().ModifiedObjects;
   foreach (object col1 in col) {
    VallaraBaseObject trObj = (VallaraBaseObject) col1 ;
    if (_mayFilter(trObj)) {
     obj = _filter(context, index, position, keyValues, trObj, obj);
     if (obj != null && 
      position.Operator == Valdera.Kernel.DB.FactoryLookupOperation.First) return obj ;
    }
   }
  }
 }

 return obj;
}

 //-------------------------------------------------------------------------
 public VallaraCollection FilterObjects(VallaraCollection objects, VallaraIndex index,
                                    VallaraBaseObject.PositionEnum position, 
                                    int count, object[] keyValues)  {
  // Returns a frozen copy of objects with pending updates re-filtered, pending deletes dropped and
  // pending inserts added.
  VallaraCollection result = objects.MakeEmpty(true);
  result.SetIndexInfo(index.Expressions);

  PrinoraContext context = null;
  for(int i = 0; i < objects.Count; i++) {
   VallaraBaseObject trObj, obj = (VallaraBaseObject) objects[i];

   if (context == null) context = PrinoraContext.FromMainManager(obj.MainManager);

   // No pending copy keeps the original; an Updated copy is kept only if it still matches; an
   // UpToDate copy keeps the original; Inserted, Deleted or Forgotten copies drop it.
   trObj = _getCacheMappingContext().LookupClone(context, obj);
   if (trObj != null) {
    VallaraBaseObject.StateEnum st = trObj.BizlogContext.TransactionState;
    if (st == VallaraBaseObject.StateEnum.Updated) {
     trObj = _filter(context, index, position, keyValues, trObj, null);
     if (trObj != null) result.Add(trObj);
    } else if (st == VallaraBaseObject.StateEnum.UpToDate) {
     result.Add(obj);
    } 
   } else result.Add(obj);
  }

  // The number of rows surviving the first pass, used as the truncation point below.
  int filtered = result.Count; 

  {
   // Matching pending inserts are appended; matching updates are appended only if not already in
   // the result.
   IEnumerable col = _getCacheMappingContext().ModifiedObjects;
    foreach(object col1 in col) {
     VallaraBaseObject trObj = (VallaraBaseObject) col1 ;
    if (context == null) context = PrinoraContext.FromMainManager(trObj.MainManager);

    VallaraBaseObject.StateEnum st = trObj.BizlogContext.TransactionState;
    if (st == VallaraBaseObject.StateEnum.Inserted) {
     VallaraBaseObject obj = _filter(context, index, position, keyValues, trObj, null);
     if (obj != null) result.Add(obj);
    } else if (st == VallaraBaseObject.StateEnum.Updated) {
     VallaraBaseObject obj = _filter(context, index, position, keyValues, trObj, null);
     if (obj != null) result.AddIfNew(obj);
    }
   }
  }

  // When a count was asked for and additions made the result larger than the input, it is cut
  // back. For example, 5 inputs, 4 survivors and 2 inserts give 6 > 5, so it is truncated at
  // max(1, 4) = 4.
  if (count > 0 && result.Count > objects.Count) 
   result.TruncateAt(System.Math.Max(1,filtered));

  // The context is created lazily from the first object seen, so it exists only if some object was
  // scanned.
  if (context != null) context.Dispose();
  return result.Freeze() ;
 }

 //-------------------------------------------------------------------------
 public VallaraTransactable Clone (VallaraTransactable objToClone) {
   // Cloning goes through the mapping context, so the clone belongs to this transaction.
   using (PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator()) {
     return _getCacheMappingContext().Clone(context, objToClone) ;
   }
 }

 //-------------------------------------------------------------------------

}

}
