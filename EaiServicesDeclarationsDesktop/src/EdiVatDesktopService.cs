/*
 * Runs the EDI declarations module of the desktop shell. It builds the declarations group bar and
 * the portal navigator pages, accepts declaration bodies from outside callers, creates and stores
 * each declaration, and then either backs it up to an indirect folder or sends it to the portal. A
 * posted declaration goes from _postDeclaration through a before-create hook on the UI thread,
 * then to LaunchThread, which handles login prompts and the connection test, then to
 * _sendDeclaration, which makes sure a notification e-mail exists and queues the id on TaskThread.
 * TaskThread does the portal authorization and send, refresh-all and single status requests in the
 * background, and a separate polling thread refreshes sent declarations until they reach a final
 * status. Both workers are created on first use, and each reaches the UI only through the main
 * form's Invoke or BeginInvoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Janus.Windows.UI;

using Valdera.Desktop.Forms;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Threading;

using Sage.Common.Tools.Threading;

using Eai.Shell.Adaptor;
using Eai.Shell.Bizlog.Main;
using Eai.Shell.Desktop;
using Eai.Shell.Desktop.Main;
using Eai.Shell.Desktop.Main.Serialization;
using Eai.Shell.Desktop.Services;
using Eai.Shell.Kernel;
using Eai.Shell.Model.Main;
using Eai.Shell.Model.SagePortal;
using Eai.Shell.Model.Services;
using Eai.Shell.Model.Shared;

using Eai.Services.Declarations.Bizlog.Declaration.Files;
using Eai.Services.Declarations.Bizlog.Main;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Model.Main;
using Eai.Services.Declarations.Protocol;
using ServiceTypeEnum = Eai.Shell.Kernel.ServiceTypeEnum;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// Description of the User Interface for EDI declarations
	/// </summary>
	internal partial class EdiVatDesktopService :
		EaiDesktopService, IDisposable
	{
		public delegate bool	TestConnexionInvoke(EaiMainForm mainForm, IEaiSharedManager sharedManager, IWin32Window parent, EaiConfigurationInfo configuration);

		/// <summary>
		/// Pair queued on LaunchThread: the declaration to send and whether its login is already
		/// verified. _separatedPostDeclaration uses the flag to decide whether to prompt for a
		/// portal login or run a connection test first.
		/// </summary>
		private class DeclarationTask
		{
			private EdiDeclaration _declaration;
			private bool _verifyLogin;

			public DeclarationTask(EdiDeclaration declaration, bool verifyLogin)
			{
				_declaration = declaration;
				_verifyLogin = verifyLogin;
			}
			public EdiDeclaration Declaration
			{
				get { return _declaration; }
			}
			public bool VerifyLogin
			{
				get { return _verifyLogin; }
			}
		}

		/// <summary>
		/// Background queue fed by _postDeclaration. It runs _separatedPostDeclaration for each
		/// declaration on the worker's thread, so the login prompt and the connection test dialog
		/// are marshalled to the UI while _postDeclaration returns the new id right after queueing.
		/// </summary>
		private class LaunchThread : VallaraTaskProcessor
		{
			// ------------------
			// Internal data
			// ------------------
			private EdiVatDesktopService _desktopService;
			// ------------------
			// Constructor
			// ------------------
			internal LaunchThread(EdiVatDesktopService desktopService) : base("LaunchThread")
			{
				_desktopService = desktopService;
			}

			// ------------------
			// Public methods
			// ------------------
			public void QueueLaunchThread(EdiDeclaration declaration, bool verifyLogin)
			{
				// Wraps both arguments in one object, because ProcessTask receives a single object
				// back and unpacks it.
				DeclarationTask task = new DeclarationTask(declaration, verifyLogin);
				base.QueueTask(task);
			}

			// ------------------
			// Redefined methods
			// ------------------
			public override void ProcessTask(object obj)
			{
				// Tries up to three times. Each exception is logged at debug level, then the
				// worker waits 100 ms before retrying. Because _separatedPostDeclaration logs an
				// error event and rethrows, a send that keeps failing logs three events and then
				// the task is dropped. A success on the first attempt breaks out at once.
				int retry = 0;
				while (retry < 3)
				{
					try
					{
						DeclarationTask task = (DeclarationTask)obj;
						_desktopService._separatedPostDeclaration(task.Declaration, task.VerifyLogin);
						break;
					}
					catch (Exception exception)
					{
						VallaraLog.Debug(exception);
						Thread.Sleep(100);
						retry++;
					}
				}
			}
		}

		/// <summary>
		/// Worker that handles portal tasks one at a time in ProcessTask: SendDeclaration, Init,
		/// RefreshAll and GetStatus, each queued as an EdiTask. It also owns the state behind the
		/// service's queue queries and starts the status polling thread through _setTimer.
		/// </summary>
		private class TaskThread : VallaraTaskProcessor
		{
			private IEdiDeclarationManager _declarationManager;
			private EaiMainForm _mainForm;
			private EdiVatDesktopService _desktopService;
			/// <summary>
			/// Ids with a pending send or status task. QueueDeclaration and QueueGetStatus check it
			/// so the same id is not queued twice, and ProcessTask removes the entry when the task
			/// ends.
			/// </summary>
			private Hashtable _htDeclarations;
			/// <summary>
			/// True while the polling thread started by _setTimer runs. _killTimer clears it, which
			/// ends threadUpdate at its next check. While it is true, the send and status paths
			/// skip the end-without-message callbacks.
			/// </summary>
			private bool _isTimerLoad;
			/// <summary>
			/// Ids the polling thread still watches. Every access from more than one thread takes a
			/// lock on this list, because threadUpdate copies and prunes it on its own thread.
			/// </summary>
			private List<string> _listDeclarationTimer;
			/// <summary>
			/// Ids being refreshed by a refresh-all. _refreshDeclarationStatuses fills it only for
			/// the length of its request, so IsDeclarationUpdating can report them.
			/// </summary>
			private List<string> _listUpdateAllStatus;
			/// <summary>
			/// Polling interval in milliseconds. It is read from preferences each time the polling
			/// thread starts and passed to Thread.Sleep.
			/// </summary>
			private int _countTimer;
			/// <summary>
			/// Number of IJSS inscription sends now inside ProcessTask. It is raised before the
			/// send and lowered in finally, so an inscription counts as queued before its id joins
			/// the polled list.
			/// </summary>
			private int _nSendIjssInscription;

			internal TaskThread(EaiMainForm mainForm, IEdiDeclarationManager declarationManager, EdiVatDesktopService desktopService) :
				base("TaskThread")
			{
				_desktopService = desktopService;
				_declarationManager = declarationManager;
				_mainForm = mainForm;
				_listDeclarationTimer = new List<string>();
				_listUpdateAllStatus = new List<string>();
				_htDeclarations = new Hashtable();
			}

			// ------------------
			// Public methods
			// ------------------
			//Internal data
			private ArrayList _errorList = new ArrayList();

			/// <summary>
			/// Scans the polled ids under the list lock and returns true as soon as one declaration
			/// is still in Send or ReadyToSend. The refresh-all branch holds back its end callback
			/// while this is true.
			/// </summary>
			public bool IsDeclarationInQueue()
			{
				if (_listDeclarationTimer != null)
				lock (_listDeclarationTimer)
					foreach (string id in _listDeclarationTimer)
					{
						EdiDeclaration d = _declarationManager.GetDeclaration(id);
						if (d.Status == DeclarationBizlogStatusEnum.Send ||
							d.Status == DeclarationBizlogStatusEnum.ReadyToSend)
							return true;
					}
				return false;
			}

            // DSIJ
            public bool IsIjssInscriptionInQueue()
            {
                // An inscription being sent right now counts as queued even though it is not yet
                // in the polled list.
                if (_nSendIjssInscription > 0)
                    return true;
                if (_listDeclarationTimer != null)
                lock (_listDeclarationTimer)
                    foreach (string id in _listDeclarationTimer)
                    {
                        EdiDeclaration d = _declarationManager.GetDeclaration(id);
                        // Any polled id whose declaration is an IJSS inscription counts, whatever
                        // its status. Ids whose declaration no longer exists are skipped.
                        if (d != null && d.Type == EdiDeclarationDeclarationTypeEnum.EdiIjssInscription)
                        {
                            return true;
                        }
                    }
                return false;
            }

			/// <summary>
			/// The polled list is checked first. A matching id counts as updating only while its
			/// declaration exists, is no longer in Send and still has a timer status. A polled id
			/// that fails these tests returns false without looking at the refresh-all list. An id
			/// that is not polled is updating only while a refresh-all is processing it.
			/// </summary>
			public bool IsDeclarationUpdating(string id)
			{
				lock (_listDeclarationTimer)
				foreach (string decId in _listDeclarationTimer)
				{
					if (string.Equals(id, decId) == true)
					{
						EdiDeclaration d = _declarationManager.GetDeclaration(decId);
						if (d != null && d.Status != DeclarationBizlogStatusEnum.Send && d.IsStatusTimer == true)
							return true;
						return false;
					}
				}
				return _listUpdateAllStatus.Contains(id);
			}

			/// <summary>
			/// Marks the id as pending and queues a SendDeclaration task, unless a send or status
			/// task for it is already pending. The finally block in ProcessTask removes the mark,
			/// so a repeat request for the same id is dropped until then.
			/// </summary>
			public void QueueDeclaration(string declId)
			{
				if (_htDeclarations.ContainsKey(declId) == false)
				{
					EdiTask task = new EdiTask();
					task.Process = declId;
					task.Type = TaskEnum.SendDeclaration;
					_htDeclarations.Add(declId, declId);
					QueueTask(task);
				}
			}

			/// <summary>
			/// Refresh-all tasks are not deduplicated: each call queues one more.
			/// </summary>
			public void QueueRefreshAll()
			{
				EdiTask task = new EdiTask();
				task.Type = TaskEnum.RefreshAll;
				QueueTask(task);
			}

			/// <summary>
			/// Init tasks carry no id, and ProcessTask returns at once for them. InitBase queues
			/// one after starting the worker.
			/// </summary>
			public void QueueInit()
			{
				EdiTask task = new EdiTask();
				task.Type = TaskEnum.Init;
				QueueTask(task);
			}

			/// <summary>
			/// A null or empty id is always queued, with no duplicate check. ProcessTask then finds
			/// no declaration and asks for statuses with a one-element array holding null. A
			/// non-empty id is queued only when no send or status task for it is pending.
			/// </summary>
			public void QueueGetStatus(string declId)
			{
				if (string.IsNullOrEmpty(declId))
				{
					EdiTask task = new EdiTask();
					task.Process = declId;
					task.Type = TaskEnum.GetStatus;
					QueueTask(task);
				}
				else if (_htDeclarations.ContainsKey(declId) == false)
				{
					EdiTask task = new EdiTask();
					task.Process = declId;
					task.Type = TaskEnum.GetStatus;
					_htDeclarations.Add(declId, declId);
					QueueTask(task);
				}
			}
			/// <summary>
			/// Asks the service to refresh the declaration page. It is called after each portal
			/// authorization and when a send ends.
			/// </summary>
			public void GereSuivi()
			{
				_desktopService._updatePageUI();
			}

			// ------------------
			// Redefined methods
			// ------------------
			public override void ProcessTask(object obj)
			{
				// Dispatches on the task type. The send branch authorizes and sends, and after a
				// connection error it waits one minute and tries once more. A send that reaches
				// the portal either shows a returned URL or hands the id to the polling thread.
				// The finally block always releases the pending entry and the volatile logins, and
				// reports connection or portal errors to the main form.
				EdiTask task = (EdiTask)obj;
				if (task.Type == TaskEnum.SendDeclaration)
				{
					EdiDeclaration decl = _declarationManager.GetDeclaration((string)task.Process);
					EdiResult res = null;
					VallaraLog.Debug("Lancement de la déclaration (Depile) : " + decl.SBMId);
					// Set only when a send got a result without a connection error. In finally it
					// decides whether a result URL is shown or the id is handed to the polling
					// thread.
					bool launchAutoStatus = false;

                    // DSIJ
                    // indique si c'est une inscription
                    bool bIjssInscription = (decl.Type == EdiDeclarationDeclarationTypeEnum.EdiIjssInscription);
                    // Counted from here until the finally block, so callers see the inscription as
                    // queued for the whole send.
                    if (bIjssInscription)
                    {
                        _nSendIjssInscription++;
                    }

					try
					{
						// Tells the main form that background work has begun. Invoke blocks this
						// worker until the UI thread has handled the call.
						_mainForm.Invoke(_mainForm.BackgroundThreadBeginDelegate);
						// Fetched again by id. This copy is the one that is authorized, sent and
						// bound to the page, while decl is used for cleanup in finally.
						EdiDeclaration declaration = _declarationManager.GetDeclaration(decl.SBMId);
						VallaraLog.Debug("SendDeclaration:" + declaration.SBMId);
						// AskPortalAutorization may set res through the ref parameter. A non-null
						// res afterwards skips SendToEdiPortal and keeps that result.
						AuthorizationInfo info = _declarationManager.AskPortalAutorization(declaration, ref res);
						
						GereSuivi();

						EdiModifyObject modifyObject = new EdiModifyObject();
						// The notification and the grid row are updated before the send, so the
						// page shows the authorization step.
						_desktopService.DeclarationPage.ShowNotification(declaration);
						_desktopService.DeclarationPage.BindingAddUpdateDeclaration(declaration);
						if (res == null)
							res = _declarationManager.SendToEdiPortal(declaration, info, ref modifyObject);
						// Any result without a connection error counts as reached, portal-side
						// errors included, and allows status polling.
						if (!res.IsConnectionError)
						{
							launchAutoStatus = true;
							_desktopService.DeclarationPage.BindingAddUpdateDeclaration(declaration);
						}
						else
						{
							// Waits 60000 ms, one minute, on this worker before a single further
							// authorization and send. Every other queued task waits behind it.
							Thread.Sleep(60000);
							// On retente un envoi au bout de 1 minute
							info = _declarationManager.AskPortalAutorization(declaration, ref res);
							
							GereSuivi();

							if (res == null)
								res = _declarationManager.SendToEdiPortal(declaration, info, ref modifyObject);
							// Reloaded after the retry so the status update below acts on the
							// current record.
							declaration = _declarationManager.GetDeclaration(declaration.SBMId);
							if (!res.IsConnectionError)
								launchAutoStatus = true;
							else
							{
								// A second connection error puts the declaration back to
								// ReadyToSend so it can be sent again. It also ends the busy state
								// on the main form, unless the polling thread is running.
								declaration.UpdateFinalStatus(DeclarationBizlogStatusEnum.ReadyToSend, false);
								if (_isTimerLoad == false)
								{
									object[] param = { true, string.Empty };
									_mainForm.Invoke(_mainForm.BackgroundThreadEndWithoutMessageDelegate, param);
								}
							}
							// Applies to the page the changes collected by the retry's
							// SendToEdiPortal.
							_desktopService.DeclarationPage.UpdateShowDeclaration(modifyObject);
						}

						// info holds the last authorization answer. A rejected status changes the
						// notification text to say the send was cancelled.
						if(info.Status == StatusAuthorization.RejectedBySage )
						{
							_desktopService.DeclarationPage.ShowNotification(declaration, "Erreur : envoi annulé");
						}
						else
						{
							_desktopService.DeclarationPage.ShowNotification(declaration);
						}
					}
					catch (Exception exception)
					{
						// Any exception resets the original declaration to ReadyToSend, rebinds it
						// and keeps the exception message in a new result for the finally block.
						VallaraLog.Exception(exception);
						decl.UpdateFinalStatus(DeclarationBizlogStatusEnum.ReadyToSend, false);
						_desktopService.DeclarationPage.BindingAddUpdateDeclaration(decl);
						res = new EdiResult(false, exception.Message, false, false);
						if (_isTimerLoad == false)
						{
							object[] param = { true, string.Empty };
							_mainForm.Invoke(_mainForm.BackgroundThreadEndWithoutMessageDelegate, param);
						}
					}
					finally
					{
						// Always frees the pending entry so the id can be queued again, and undoes
						// the inscription count taken above.
						_removeTask(decl.SBMId);

                        if (bIjssInscription)
                        {
                            _nSendIjssInscription--;
                        }
						
						// The volatile logins for this id are dropped whatever the outcome.
						_desktopService._sharedManager.RemoveVolatileLogins(decl.SBMId);
                        if (res != null)
                        {
                            // Only connection and portal errors are reported. With a message,
                            // BackgroundThreadEndDelegate receives the result, the message and the
                            // product name. Without one, the busy state is simply ended unless
                            // polling runs.
                            if (res.IsConnectionError || res.IsSagePortalError)
                            {
								if (string.IsNullOrEmpty(res.Message) == false)
								{
									string productName = _desktopService._sharedManager.GetProductName();
									object[] param = { res.Result, res.Message, productName };
									_mainForm.Invoke(_mainForm.BackgroundThreadEndDelegate, param);
								}
								else if (_isTimerLoad == false)
								{
									object[] param = { true, string.Empty };
									_mainForm.Invoke(_mainForm.BackgroundThreadEndWithoutMessageDelegate, param);
								}
                            }
                        }
						
						// After a successful send, a URL in the result is shown in the viewer.
						// Without a URL, the id joins the polled list and _setTimer makes sure
						// polling runs.
						if (launchAutoStatus == true)
						{
							if (res != null && string.IsNullOrEmpty(res.Url) == false)
							{
								_desktopService.ShowUrl(res.Url);
								if (_isTimerLoad == false)
								{
									object[] param = { true, string.Empty };
									_mainForm.Invoke(_mainForm.BackgroundThreadEndWithoutMessageDelegate, param);
								}
							}
							else
							{
								// Added under the lock because threadUpdate copies and prunes this
								// list on its own thread.
								lock (_listDeclarationTimer)
									_listDeclarationTimer.Add(decl.SBMId);
								_setTimer();
							}
						}
						GereSuivi();
					}
				}
				else if (task.Type == TaskEnum.Init)
				{
					// Init carries no work and returns without touching the UI.
					return;
				}
				else if (task.Type == TaskEnum.RefreshAll)
				{
					EdiResult res = null;
					try
					{
						_mainForm.Invoke(_mainForm.BackgroundThreadBeginDelegate);
						// Refresh manually all
						res = _refreshDeclarationStatuses();
						if (res.IsConnectionError == true)
						{
							_declarationManager.DeleteTrackingInfo();
							res = _refreshDeclarationStatuses();
						}
						if (string.IsNullOrEmpty(res.Url) == false)
						{
							_desktopService.ShowUrl(res.Url);
						}
					}
					catch (Exception exception)
					{
						VallaraLog.Exception(exception);
						res = new EdiResult(false, exception.Message, false, false);
					}
					finally
					{
						string productName = _desktopService._sharedManager.GetProductName();
						// Falls back to the generic refresh failure text when the result has no
						// message.
						string _errorMsg = (res.Message != null ? res.Message : EdiDesktopStringsBase.RefreshAllFailure);

						// The end callback is skipped while any polled declaration is in Send or
						// ReadyToSend. In both cases the page's update flag is cleared and the
						// refresh button is enabled again.
						if (IsDeclarationInQueue() == false)
						{
							// En cas de message d'erreur, envoi de l'erreur et mise a jour du statut du bouton de rafraichissement
							object[] param = { res.Result, _errorMsg, productName };
							_mainForm.Invoke(_mainForm.BackgroundThreadRefreshAllEndDelegate, param);
						}
						_desktopService.DeclarationPage.UpdateDeclOnBegin = false;
						_desktopService.DeclarationPage.UpdatedBtnRefreshAll(true);
					}
				}
				else if (task.Type == TaskEnum.GetStatus)
				{
					// Status request for a single declaration. It passes false where threadUpdate
					// passes true.
					EdiModifyObject modifyObject = new EdiModifyObject();
					EdiResult res = null;
					EdiDeclaration declaration = null;
					try
					{
						_mainForm.Invoke(_mainForm.BackgroundThreadBeginDelegate);
						_desktopService._updatePageUI();

						declaration = _declarationManager.GetDeclaration((string)task.Process);
						// When the id no longer resolves, the request is still made, with a
						// one-element array holding null.
						if (declaration != null)
						{
							res = _declarationManager.UpdateDeclarationStatus(new[] { declaration.SBMId }, false, ref modifyObject);
							declaration = _declarationManager.GetDeclaration(declaration.SBMId);
						}
						else
						{
							res = _declarationManager.UpdateDeclarationStatus(new string[1], false, ref modifyObject);
						}
						
						// On a connection error, tracking data is cleared and the request is
						// repeated, but only for a declaration that was found.
						if (res.IsConnectionError == true)
						{
							_declarationManager.DeleteTrackingInfo();
							if (declaration != null)
							{
								res = _declarationManager.UpdateDeclarationStatus(new[] { declaration.SBMId }, false, ref modifyObject);
							}
						}
						// Applies the collected changes to the page before any URL in the result
						// is shown.
						_desktopService.DeclarationPage.UpdateShowDeclaration(modifyObject);

						if (string.IsNullOrEmpty(res.Url) == false)
						{
							_desktopService.ShowUrl(res.Url);
						}
					}
					catch (Exception exception)
					{
						VallaraLog.Exception(exception);
						res = new EdiResult(false, exception.Message, false, false);
					}
					finally
					{
						// The pending entry is released only when the declaration was found.
						if (declaration != null)
						{
							_removeTask(declaration.SBMId);
						}
						// Reports the outcome with the status failure text as fallback, unless
						// polling is running.
						if (_isTimerLoad == false && res != null)
						{
							string productName = _desktopService._sharedManager.GetProductName();
							string _errorMsg = (res.Message != null ? res.Message : EdiDesktopStringsBase.UpdateDeclarationStatusesFailed);
							object[] param = { res.Result, _errorMsg, productName };
							_mainForm.Invoke(_mainForm.BackgroundThreadRefreshAllEndDelegate, param);
						}
						// When the result says there is nothing to do, an information box is shown
						// through _afficheWaitMessage.
						if (res.NothingToDo == true)
						{
							_afficheWaitMessage();
						}
						_desktopService._updatePageUI();
						_desktopService.DeclarationPage.UpdatedBtnRefreshAll(true);
					}
				}
			}

			/// <summary>
			/// Calls itself again on the UI thread through Invoke, then shows the nothing-to-do
			/// information box there.
			/// </summary>
			private void _afficheWaitMessage()
			{
				if (_mainForm.InvokeRequired)
					_mainForm.Invoke(new EdiVatDesktopService.DisplayUIDelagate(_afficheWaitMessage));
				else
					VallaraAlert.Information(_desktopService._sharedManager.GetProductName(), EdiDesktopStringsBase.UpdateNothingToDoText);
			}

			/// <summary>
			/// Stops status polling. The polled list is copied and emptied under the lock, and each
			/// declaration still in Send is put back to ReadyToSend and rebound. An error on one
			/// declaration is logged and the loop moves on. _killTimer then ends the polling
			/// thread.
			/// </summary>
			public void CancelProcessStatus()
			{
				ArrayList listDelete = new ArrayList();
				lock (_listDeclarationTimer)
				{
					listDelete.AddRange(_listDeclarationTimer);
					_listDeclarationTimer.Clear();
				}
				foreach (string s in listDelete)
				{
					try
					{
						EdiDeclaration declaration = _declarationManager.GetDeclaration(s);
						if (declaration.Status == DeclarationBizlogStatusEnum.Send)
						{
							declaration.UpdateFinalStatus(DeclarationBizlogStatusEnum.ReadyToSend, false);
							declaration = _declarationManager.GetDeclaration(declaration.SBMId);
							_desktopService.DeclarationPage.BindingAddUpdateDeclaration(declaration);
						}
					}
					catch (Exception exc)
					{
						VallaraLog.Debug(exc);
					}
				}
				_killTimer();
				return;
			}

			/// <summary>
			/// Body of the polling thread started by _setTimer. Each round copies the polled ids,
			/// drops those whose declaration is gone or has lost its timer status, and stops when
			/// none are left. Otherwise it sleeps _countTimer ms and asks for all remaining
			/// statuses in one call. For example, with three ids of which one is final, it sleeps
			/// and then updates the other two.
			/// </summary>
			public void threadUpdate()
			{
				while (_isTimerLoad == true)
				{
					List<string> localeList = new List<string>();
					lock (_listDeclarationTimer)
						localeList.AddRange(_listDeclarationTimer);
					// Walks backwards so RemoveAt does not shift the indexes still to be visited.
					// With 3 ids it reads indexes 2, 1, then 0.
					for (int index = localeList.Count; index > 0; index--)
					{
						string id = localeList[index - 1];
						EdiDeclaration declaration = _declarationManager.GetDeclaration(id);
						if (declaration == null || declaration.IsStatusTimer == false)
						{
							localeList.RemoveAt(index - 1);
							lock (_listDeclarationTimer)
								_listDeclarationTimer.Remove(id);
						}
					}
					// Nothing is left to watch: the page is refreshed and polling ends, which also
					// sends the status-title end callback.
					if (localeList.Count == 0)
					{
						_desktopService._updatePageUI();
						_killTimer();
						break;
					}
					Thread.Sleep(_countTimer);
					// Checks the flag again after the sleep, so a cancel during the wait skips the
					// request.
					if (_isTimerLoad == false)
						break;
					EdiModifyObject modifyObject = new EdiModifyObject();
				    try
				    {
                        string[] localArray = new string[localeList.Count];
                        localeList.CopyTo(localArray);
                        // Passes true where the single-status task passes false. A failure is
                        // logged and the loop goes on to the next round.
                        EdiResult res = _declarationManager.UpdateDeclarationStatus(localArray, true, ref modifyObject);
				        _desktopService.DeclarationPage.UpdateShowDeclaration(modifyObject);
                        if(res != null && string.IsNullOrEmpty(res.Url) == false)
                        {
                            _desktopService.ShowUrl(res.Url);
                        }
                    }
                    catch (Exception ex)
                    {
                        VallaraLog.Exception(new VallaraException(ex, "Erreur dans la mise à jour des statuts automatiques : " + ex.Message));
                    }
				}
			}

			/// <summary>
			/// True while a send or status task for the id is pending.
			/// </summary>
			internal bool HasTask(string decId)
			{
				return _htDeclarations.ContainsKey(decId);
			}

			private void _addTask(string decId)
			{
				if (_htDeclarations.ContainsKey(decId) == false)
				{
					_htDeclarations.Add(decId, null);
				}
			}

			/// <summary>
			/// Removing an id that is not present does nothing.
			/// </summary>
			private void _removeTask(string decId)
			{
				if (_htDeclarations.ContainsKey(decId) == true)
				{
					_htDeclarations.Remove(decId);
				}
			}

			/// <summary>
			/// From GetDecIdsToUpdateStatus, keeps the declarations with a composite or portal-side
			/// status and refreshes them in one request. While the request runs, their ids are
			/// published in _listUpdateAllStatus so IsDeclarationUpdating reports them. The list is
			/// cleared and the page refreshed in finally, even if the request throws. With no such
			/// declaration nothing is sent. The result returned is always a new success with no
			/// message.
			/// </summary>
			private EdiResult _refreshDeclarationStatuses()
			{
				VallaraList<EdiDeclaration> declaration = _desktopService.GetDecIdsToUpdateStatus();
				VallaraList<EdiDeclaration> decImut = new VallaraList<EdiDeclaration>();
				List<string> sbmIds = new List<string>();
				foreach (EdiDeclaration decl in declaration)
				{
					if (decl.IsCompositeStatus || decl.IsEdiPortalStatus)
					{
						sbmIds.Add(decl.SBMId);
						decImut.Add(decl);
					}
				}

				// EDI
				if (sbmIds.Count > 0)
				{
					// Eight-slot message array for the splash screen. Only the second slot carries
					// text.
					string[] msgUpdate = { "", EdiDesktopStringsBase.UpdateDeclarationInBeginning, "", "", "", "", "", "" };
					_desktopService.DeclarationPage.ShowSplashMessage(null, msgUpdate);
					_listUpdateAllStatus.Clear();
					_listUpdateAllStatus.AddRange(sbmIds);
					_desktopService._updatePageUI();
					try
					{
						EdiModifyObject modifyObject = new EdiModifyObject();
						_declarationManager.UpdateDeclarationStatus(sbmIds.ToArray(), false, ref modifyObject);
						_desktopService.DeclarationPage.UpdateShowDeclaration(modifyObject);
					}
					finally
					{
						_listUpdateAllStatus.Clear();
						_desktopService._updatePageUI();
					}
				}
				return new EdiResult(true, null, false, false);
			}

			/// <summary>
			/// Only the first call after polling started has any effect. It clears the flag, which
			/// ends threadUpdate, and tells the main form that the status refresh is over.
			/// </summary>
			private void _killTimer()
			{
				if (_isTimerLoad == true)
				{
					_isTimerLoad = false;
					object[] param = { true, null, EdiDesktopStringsBase.UpdateStatusTitle };
					_mainForm.Invoke(_mainForm.BackgroundThreadRefreshAllEndDelegate, param);
				}
			}

			/// <summary>
			/// Starts the polling thread only when preferences ask to wait for a final status and
			/// no polling thread runs yet. The thread is registered on the shared manager's kill
			/// list before it starts. With the preference off there is no polling, and the main
			/// form is told at once that the status refresh has ended.
			/// </summary>
			private void _setTimer()
			{
				if (EaiPreferences.WaitDeclarationFinalStatus == true)
				{
					if (_isTimerLoad == false)
					{
						Thread th = null;
						_countTimer = EaiPreferences.TimerDeclarationStatusRefresh;
						_isTimerLoad = true;
						th = new Thread(new ThreadStart(threadUpdate));
						_declarationManager.MainManager.EaiMainManager.SharedManager.AddThreadToKill(th);
						th.Start();
					}
				}
				else
				{
					object[] param = { true, null, EdiDesktopStringsBase.UpdateStatusTitle };
					_mainForm.Invoke(_mainForm.BackgroundThreadRefreshAllEndDelegate, param);
				}
			}
		}

		/// <summary>
		/// Delegate types used to marshal calls onto the main form's UI thread through Invoke or
		/// BeginInvoke.
		/// </summary>
		public delegate void	ActivateGroupPage(EdiDeclarationDeclarationTypeEnum type);
		public delegate void	ActivateNavigatorPageDelegate();
		public delegate void	CheckDetailsDelegate(EdiDeclaration dec);
		public delegate void	DisplayUIDelagate();
		public delegate void	AddElement(Object id);
		public delegate void	EdiDeclarationDelegate(EdiDeclaration decl, EdiDeclarationPage page);
		public delegate EdiResult RefreshDeclarationStatusesDelegate();
		public delegate EdiResult	UpdateDeclarationStatusDelegation(string[] str);
		public delegate void	RefreshAllPagesDelegate();
		public delegate void	SelectGroupPanelDeclarationDelegate(EdiDeclarationDeclarationTypeEnum type);
		public delegate void	ShowUrlDelegate(string url);
		public delegate EaiNotificationEMailDialog	ControlCreateEMailDialogDelegate(ServiceTypeEnum declarationType);
		public delegate EdiConnectionTestDialog	ControlCreateConnectionTestDialogDelegate();
		public delegate DialogResult	ControlShowDialog(IWin32Window owner);
		public delegate void ManageButtonOnAddSendDeclaration(string sbmId);
		public delegate void BringToFrontDelegate();
		public delegate void BringToBackDelegate();

		/// <summary>
		/// Signature of _onBeforeCreateDeclaration, so _postDeclaration can run it on the UI
		/// thread.
		/// </summary>
		private delegate void delegateOnBeforeCreatDeclaration(EdiDeclarationDeclarationTypeEnum type, BeforeCreateDeclarationEventArgs e);

		#region Membres données
		/// <summary>
		/// Ids returned by AddGroupViewItem. They are used later to activate the all-declarations
		/// page, the portal navigator and the DSIJ contracts page.
		/// </summary>
		private Object _pageId;
		private IEdiMainManager _mainManager;
		private EaiApplicationInfo _applicationInfo;
		private EaiPortalInfo _portalInfo;
		/// <summary>
		/// Both workers are created on first need and never replaced afterwards.
		/// </summary>
		private TaskThread _taskThread;
		private LaunchThread _launchThread;
		private Object _navigationPageId;
		private EaiNavigationPage _navigationPage;
		private Object _contratPageId;
		private EaiNavigationPage _contratPage;
		private IEaiSharedManager _sharedManager;
		/// <summary>
		/// Set once _displayUI has built the group bar, so later calls to it return at once.
		/// </summary>
		private bool _isMainGroupBarFilled;
		/// <summary>
		/// Pages and helpers built by _displayUI. They stay null until it has run.
		/// </summary>
		private EdiDeclarationPage _declarationPage;
		private EdiTvaEditor _ediTvaEditor;
		private EdiTvaHelper _ediTvaHelper;
		private EdiShowView _ediShowView;
		/// <summary>
		/// Indique s'il faut afficher l'écran 3519
		/// </summary>
		private bool _isCreate3519 = true;

		/// <summary>
		/// Informations de connexion pour SQL
		/// </summary>
		static PrinoraSqlConnectionInfo	_connectionInfo;
		#endregion

		#region Properties
		internal EdiDeclarationPage DeclarationPage
		{
			set { _declarationPage = value; }
			get { return _declarationPage; }
		}

		/// <summary>
		/// Read through the main manager on each access rather than from the cached _sharedManager
		/// field.
		/// </summary>
		public override IEaiSharedManager SharedManager
		{
			get { return _mainManager.EaiMainManager.SharedManager; }
		}
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="desktopManager">The desktop manager.</param>
		public EdiVatDesktopService(EaiDesktopManager desktopManager) :
			base(desktopManager)
		{
		}

		protected override void InitializeWorld()
		{
			base.InitializeWorld();
			EdiWorld edi = EdiWorld.Instance;
		}
	
		/// <summary>
		/// Caches the main manager and its shared manager. The send, page and result methods read
		/// these fields, so this must run before them.
		/// </summary>
		protected override void InitializeMainManager()
		{
			base.InitializeMainManager();
			_mainManager = EdiCacheContainer.MainManager;
			_sharedManager = _mainManager.EaiMainManager.SharedManager;
		}

		/// <summary>
		/// Built on first read from the container dialect's URL, login and password. It is then
		/// kept in the static field and reused on later reads.
		/// </summary>
		static internal PrinoraSqlConnectionInfo	ConnectionInfo
		{
			get
			{
				if (_connectionInfo == null)
				{
					PrinoraSqlDialect	sqlDialect = EaiCacheContainer.Container.GetDialect();

					_connectionInfo = new PrinoraSqlConnectionInfo(sqlDialect, sqlDialect.Url, sqlDialect.Login, sqlDialect.Password, null);
				}
				return _connectionInfo;
			}
		}

		#region Membres établis par IEaiDesktopManagerClient
		public override string Name
		{
			get {return "EdiVat";}
		}

		public override string Version
		{
			get {return "1.0";}
		}

		public override string Description
		{
			get {return "VAT Declaration";}
		}
		#endregion

		#region EDI interface
		/// <summary>
		/// Must be called to initialize Edi adaptor.
		/// </summary>
		public void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo)
		{
			// Stored for _postDeclaration and AddDeclaration, which pass both to
			// CreateDeclaration. A login in the portal info also counts as a verified login in
			// _postDeclaration.
			_applicationInfo = applicationInfo;
			_portalInfo = portalInfo;
		}

		/// <summary>
		/// TDFC entry point. ediResponse goes through to CreateDeclaration, and the return value is
		/// the new id, or an empty string when creation was cancelled.
		/// </summary>
		public string PostTdfcDeclaration(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool ediResponse)
		{
			return _postDeclaration(EdiDeclarationDeclarationTypeEnum.EdiTdfc, declarationInfo, taxDebtor, body, ediResponse);
		}


		/// <summary>
		/// Posts a RIB-to-IBAN body and turns the outcome into an integer code. Success gives 0
		/// with the new id. A RibToIbanException gives its own code, and any other exception gives
		/// ErrorProcessRibToIban. After an exception the id stays empty. _postDeclaration rethrows
		/// RibToIbanException so the code can be read here.
		/// </summary>
		public string PostRibToIban(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int errorCode)
		{
			string idFonctionnel = "";
			errorCode = 0;
			try
			{
				string path = _postDeclaration(EdiDeclarationDeclarationTypeEnum.EdiRibToIban, declarationInfo, taxDebtor, body, false);
				// The id from _postDeclaration is looked up again and its SBMId returned. When no
				// declaration matches, the result stays empty.
				EdiDeclaration decl = _mainManager.DeclarationManager.GetDeclaration(path);
				if (decl != null)
				{
					idFonctionnel = decl.SBMId;
				}
			}
			catch (Exception exc)
			{
				if (exc is RibToIbanException)
				{
					errorCode = (int)((RibToIbanException)exc).Code;
				}
				else
				{
					errorCode = (int)RibToIbanErrorCodeEnum.ErrorProcessRibToIban;
				}
			}
			return idFonctionnel;
		}

		/// <summary>
		/// Same pattern as PostRibToIban for request declarations. An EdiRequeteException gives its
		/// code, and any other exception gives ErrorUnknown. The id and the code are logged before
		/// returning.
		/// </summary>
		public string PostEdiRequete(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, out int errorCode)
		{
			string idFonctionnel = "";
			errorCode = 0;
			try
			{
				VallaraLog.Debug("PostEdiRequete - taxDebtor.TaxDebtorId : " + taxDebtor.TaxDebtorId);
				string path = _postDeclaration(EdiDeclarationDeclarationTypeEnum.EdiRequete, declarationInfo, taxDebtor, body, false);
				EdiDeclaration decl = _mainManager.DeclarationManager.GetDeclaration(path);
				if (decl != null)
				{
					idFonctionnel = decl.SBMId;
				}
			}
			catch (Exception exc)
			{
				if (exc is EaiEdiRequeteDeclarationFile.EdiRequeteException)
				{
					errorCode = (int)((EaiEdiRequeteDeclarationFile.EdiRequeteException)exc).Code;
				}
				else
				{
					errorCode = (int)EdiRequeteErrorCodeEnum.ErrorUnknown;
				}
			}
			VallaraLog.Debug("PostEdiRequete - path : " + idFonctionnel);
			VallaraLog.Debug("PostEdiRequete - errorCode : " + errorCode);
			return idFonctionnel;
		}

		/// <summary>
		/// Generic entry point. An IJSS inscription body is split into one declaration per child of
		/// the Inscription root, and the ids are returned joined with semicolons. Other types are
		/// posted as one declaration. isV4 is used only for the check below, and ediResponse is
		/// always false here. For example, two children give "id1;id2;" with a trailing separator,
		/// and a child whose creation was cancelled adds an empty slot.
		/// </summary>
		public string PostDeclaration(EdiDeclarationDeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool isV4)
		{
            // on enleve la gestion de la V3 : l'interface est deprecated à partir de la V4
			if(!isV4 && type == EdiDeclarationDeclarationTypeEnum.Dadsu_Assur)
			{
				// Dadsu_Assur is accepted only through the V4 interface. A V3 call shows an error
				// and returns null.
				VallaraAlert.Error(EdiDesktopStringsBase.ErrorDadsuInterfaceV3);
				return null;
			}
            if (type == EdiDeclarationDeclarationTypeEnum.EdiIjssInscription)
            {
                XmlDocument doc = new XmlDocument();
                // XmlResolver is set to null so the XmlDocument does not resolve external
                // resources referenced by the body.
                doc.XmlResolver = null;
                doc.InnerXml = body;
                XmlNodeList nodeList = doc.SelectSingleNode("Inscription").ChildNodes;
                string lastDecPRINORAId = string.Empty;
                foreach (XmlNode node in nodeList)
                {
                    lastDecPRINORAId += _postDeclaration(type, declarationInfo, taxDebtor, node.OuterXml, false) + ";";
                }
                return lastDecPRINORAId;                
            }
            else
            {
                return _postDeclaration(type, declarationInfo, taxDebtor, body, false);
            }
		}

		/// <summary>
		/// Returns the result file for a RIB-to-IBAN request given its functional id. The newest
		/// non-archived declaration for that id decides the outcome. ReadyToSend is sent now, with
		/// the login treated as verified, and returns Success with an empty path. Canceled, Sent,
		/// error and non-final statuses map to their codes, and a non-final status also queues a
		/// status request. A final status yields the file path. An unknown id gives
		/// ErrorAlreadySendBack, and any nonzero code blanks the path.
		/// </summary>
		public string GetResultRibToIban(string idFonctionnel, out int error)
		{
			string result = string.Empty;
			error = 0;
			IEdiDeclarationManager _declManager = _mainManager.DeclarationManager;
			VallaraList<EdiDeclaration> decls = _declManager.GetDeclarationByIdxRefDossierIsArchive(idFonctionnel, false);
			// Sorted by creation stamp so LastElement is the newest declaration.
			decls = decls.SortedBy("CreationStamp");
			if (decls.Count > 0)
			{
				EdiDeclaration decl = decls.LastElement;
				if (decl.Status == DeclarationBizlogStatusEnum.ReadyToSend)
				{
					SendDeclaration(decl, true);
					error = (int)RibToIbanErrorCodeEnum.Success;
				}
				else if (decl.Status == DeclarationBizlogStatusEnum.Canceled)
				{
					error = (int)RibToIbanErrorCodeEnum.CanceledDeclaration;
				}
				else if (decl.Status == DeclarationBizlogStatusEnum.Sent)
				{
					error = (int)RibToIbanErrorCodeEnum.DeclarationWaitingForResult;
				}
				else if (decl.IsErrorStatus)
				{
					error = (int)RibToIbanErrorCodeEnum.ErrorProcessRibToIban;
				}
				else if (!decl.IsFinalStatus)
				{
					GetStatus(decl);
					error = (int)RibToIbanErrorCodeEnum.DeclarationWaitingForResult;
				}
				else
				{
					EaiRibToIbanDeclarationFile rei = (EaiRibToIbanDeclarationFile)EaiDeclarationFile.Create(_declManager, decl);
					// In proxy mode the file is downloaded from the shared store under Declaration
					// Documents, a yyyy-MM folder taken from the creation stamp, and the short
					// file name. io starts null and is filled by DataDownload through ref. The
					// data is then copied to BilanFileName in chunks of up to 1,000,000 bytes.
					if (ServiceCapabilities.Instance.IsProxy == true)
					{
						FileInfo fi = new FileInfo(rei.BilanFileName);
						// Creates the local folder when it is missing.
						if (Directory.Exists(fi.DirectoryName) == false)
						{
							Directory.CreateDirectory(fi.DirectoryName);
						}

						using (FileStream fs = null)
						{
							Stream io = fs;
							string relativPath = "\\Declaration Documents\\" + decl.CreationStamp.Format("yyyy-MM", CultureInfo.InvariantCulture, false) + "\\" + rei.ShortBilanFileName;
							_sharedManager.DataDownload(relativPath, ref io);
							byte[] buffer = new byte[1000000];
							using (FileStream fs2 = new FileStream(rei.BilanFileName, FileMode.Create, FileAccess.Write))
							{
								int len = 0;
								while ((len = io.Read(buffer, 0, 1000000)) > 0)
								{
									fs2.Write(buffer, 0, len);
								}
								fs2.Close();
							}
							io.Close();
						}
					}

					result = rei.BilanFileName;
					// The first fetch of a final declaration marks it as sent back. A later fetch
					// of the same declaration sets ErrorAlreadySendBack, and the path is then
					// blanked below.
					if (!decl.IsSendBack)
					{
						decl.UpdateIsSendBack(true);
					}
					else
					{
						error = (int)RibToIbanErrorCodeEnum.ErrorAlreadySendBack;
					}
				}
			}
			else
			{
				error = (int)RibToIbanErrorCodeEnum.ErrorAlreadySendBack;
			}
			if (error != 0)
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Same status mapping as GetResultRibToIban for request declarations, with ErrorUnknown
		/// for error statuses. Differences: the declarations page is shown first when the editor is
		/// not loaded, the newest declaration is chosen by last modification, and a final status
		/// returns the .edi file next to the declaration and marks it as sent back on every fetch.
		/// </summary>
		public string GetResultEdiRequete(string idFonctionnel, out int error)
		{
			VallaraLog.Debug("GetResultEdiRequete(" + idFonctionnel + ")");
			string result = string.Empty;
			error = 0;
			IEdiDeclarationManager _declManager = _mainManager.DeclarationManager;

			if (_ediTvaEditor.IsLoaded == false)
			{
				_selectGroupPanelDeclaration(EdiDeclarationDeclarationTypeEnum.EdiRequete);
				_showDeclarations(EdiDeclarationDeclarationTypeEnum.EdiRequete);
			}
			VallaraList<EdiDeclaration> decls = _declManager.GetDeclarationByIdxRefDossierIsArchive(idFonctionnel, false);
			decls = decls.SortedBy("LastModificationStamp");
			if (decls.Count > 0)
			{
				EdiDeclaration decl = decls.LastElement;
				VallaraLog.Debug("GetResultEdiRequete - decl : " + decl.SBMId);
				if (decl.Status == DeclarationBizlogStatusEnum.ReadyToSend)
				{
					SendDeclaration(decl, true);
					error = (int)EdiRequeteErrorCodeEnum.Success;
				}
				else if (decl.Status == DeclarationBizlogStatusEnum.Canceled)
				{
					error = (int)EdiRequeteErrorCodeEnum.CanceledDeclaration;
				}
				else if (decl.Status == DeclarationBizlogStatusEnum.Sent)
				{
					error = (int)EdiRequeteErrorCodeEnum.DeclarationWaitingForResult;
				}
				else if (decl.IsErrorStatus)
				{
					error = (int)EdiRequeteErrorCodeEnum.ErrorUnknown;
				}
				else if (!decl.IsFinalStatus)
				{
					GetStatus(decl);
					error = (int)EdiRequeteErrorCodeEnum.DeclarationWaitingForResult;
				}
				else
				{
					EaiEdiRequeteDeclarationFile rei = (EaiEdiRequeteDeclarationFile)EaiDeclarationFile.Create(_declManager, decl);

					// For a wildcard short name X, the result is X.edi inside the declaration's
					// parent directory.
					result = Path.Combine(rei.ParentDirectory, rei.shortBilanFileNameWildcardWithoutExt + ".edi");
					decl.UpdateIsSendBack(true);
				}
			}
			else
			{
				error = (int)EdiRequeteErrorCodeEnum.ErrorAlreadySendBack;
			}
			if (error != 0)
			{
				result = string.Empty;
			}
			VallaraLog.Debug("GetResultEdiRequete - result : " + result);
			VallaraLog.Debug("GetResultEdiRequete - error : " + error);
			return result;
		}
		#endregion

		#region Patch for dms
		/// <summary>
		/// Registers this service with both adaptor agents, then builds the UI through DisplayUI.
		/// </summary>
		public override void	RegisterUI()
		{
			DeclarationAdaptorAgent.Register(this);
			DeclarationTdfcAdaptorAgent.Register(this);

			DisplayUI();
		}

		/// <summary>
		/// Builds the UI on the UI thread. From another thread it is posted with BeginInvoke, so
		/// this call can return before the pages exist.
		/// </summary>
		public override void	DisplayUI()
		{
			if (DesktopManager.MainForm.InvokeRequired)
				DesktopManager.MainForm.BeginInvoke(new DisplayUIDelagate(_displayUI));
			else
				_displayUI();
		}

		/// <summary>
		/// Rebuilds the navigator URL and post data from the current login, then has the main form
		/// refresh its pages. Off the UI thread, Invoke waits for the refresh to finish.
		/// </summary>
		public override void	RefreshAllPages(Object from)
		{
			InitAuthorizationPortalUrl();
			
			if (DesktopManager.MainForm.InvokeRequired)
				DesktopManager.MainForm.Invoke(new RefreshAllPagesDelegate(DesktopManager.MainForm.RefreshAllPages));
			else
				DesktopManager.MainForm.RefreshAllPages();
		}

		public override void	ConfigurationWindow()
		{
		}
		#endregion

		#region public methods
		/// <summary>
		/// Selects declarations that are not saved to a folder, are not final (Dadsu_Assur is
		/// always included), and were created in the last 7 days (RIB-to-IBAN at any age),
		/// excluding IJSS inscriptions. Run on day 10 at 14:00, the cutoff is day 3 at 14:00.
		/// </summary>
		public VallaraList<EdiDeclaration>	GetDecIdsToUpdateStatus()
		{
			DateTime temp = DateTime.Now;
			DateTime t = temp.AddDays(-7);
			// Filter text for SuchThat. The cutoff is formatted by the default timestamp domain so
			// it compares against the stored CreationStamp values.
			string filtre = "(SaveFolder = '' and (IsFinalStatus = false ";
			filtre += "or Type = " + (int)EdiDeclarationDeclarationTypeEnum.Dadsu_Assur;
			filtre += ") and (Type = " + (int)EdiDeclarationDeclarationTypeEnum.EdiRibToIban;
			filtre += " or CreationStamp >  " +
				VallaraTimestamp.DefaultDomain.FormatConstant(VallaraTimestamp.DefaultDomain.ConvertValue(t)) + ")";
			filtre += " and (Type != " + (int)EdiDeclarationDeclarationTypeEnum.EdiIjssInscription + "))";
			return _mainManager.DeclarationManager.GetAllDeclarations().SuchThat(filtre).MakeWriteable();
		}

		/// <summary>
		/// With an unverified login, a missing portal login for this declaration opens the
		/// create-login dialog. The serial number is passed, or an empty string for imported
		/// declarations. If no login is created, the pages are refreshed and false is returned.
		/// Otherwise the result of _sendDeclaration is returned.
		/// </summary>
		public bool SendDeclaration(EdiDeclaration declaration, bool loginVerified)
		{
			if (loginVerified == false)
			{
				if (SharedManager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName + declaration.SBMId) == null)
				{
					string serialNumber = declaration.IsFromImport ? "" : declaration.SerialNumber;
					bool isCreateLogin = DesktopManager.MainForm.CreatePortalLogin(serialNumber);
					if (isCreateLogin == false)
					{
						_refreshAllPages();
						return false; //Information : Connexion Failure!		
					}
				}

			}
			return _sendDeclaration(_mainManager.DeclarationManager, declaration);
		}

		/// <summary>
		/// Returns null for an unknown id, and also when the lookup throws, because every exception
		/// is swallowed.
		/// </summary>
		public EdiDeclaration GetDeclaration(string decId)
		{
			EdiDeclaration dec = null;
			try
			{ 
				IEdiDeclarationManager declManager = _mainManager.DeclarationManager;
				dec = declManager.GetDeclaration(decId);
			}
			catch
			{ }
			return dec;
		}

		/// <summary>
		/// Does nothing until _displayUI has created the contracts page, which it does only when
		/// IJSS is usable. The default contract URL is used unless a portal login and a configured
		/// URL both exist. In that case the page switches to that URL and posts the login's SIREN
		/// and decrypted password.
		/// </summary>
		public void InitContratPortalUrl()
		{
			if (_contratPage != null)
			{
				EaiLogin login = _sharedManager.GetAuthorizationPortalLogin();
				string url = DeclarationCapabilities.Instance.DefaultContratDsijPortalUrl;

				if (login != null && DeclarationCapabilities.Instance.ContratDsijPortalUrl != null)
				{
					url = DeclarationCapabilities.Instance.ContratDsijPortalUrl;
					string siren = login.Login;
					string postData = DeclarationCapabilities.Instance.GetContratDsijPostData(siren, login.DecryptPassword);
					_contratPage.PostData = postData;
					_contratPage.DefaultPostData = postData;					
				}

				_contratPage.Url = url;				
				_contratPage.DefaultUrl = url; //ce parametre est utilisé quand l'utilisateur clique sur une flèche
			}
		}

		/// <summary>
		/// Starts from the default portal URL. With a portal login and a configured URL, it
		/// switches to that URL and posts the login's SIRET and decrypted password. It writes to
		/// _navigationPage, which exists only once _displayUI has run.
		/// </summary>
		public void InitAuthorizationPortalUrl()
		{
			EaiLogin login = _sharedManager.GetAuthorizationPortalLogin();
			string url = DeclarationCapabilities.Instance.DefaultAuthorizationPortalUrl;
			if (login != null && DeclarationCapabilities.Instance.AuthorizationPortalUrl != null)
			{
				url = DeclarationCapabilities.Instance.AuthorizationPortalUrl;
				string siret = login.Login;
				string postData = DeclarationCapabilities.Instance.GetAuthorizationPostData(siret, login.DecryptPassword);
				_navigationPage.PostData = postData;
				_navigationPage.DefaultPostData = postData;
			}

			_navigationPage.Url = url;
			_navigationPage.DefaultUrl = url; //ce parametre est utilisé quand l'utilisateur clique sur une flèche
		}

		/// <summary>
		/// Points the navigator at the given URL and post data, and leaves DefaultUrl and
		/// DefaultPostData unchanged.
		/// </summary>
		public void InitNavigationUrl(string url, string postData)
		{
			_navigationPage.Url = url;
			_navigationPage.PostData = postData;
		}

		public void ActivateNavigatorPage()
		{
			DesktopManager.ActivatePage(_navigationPageId);
		}

		/// <summary>
		/// Two-argument form, and also the target of the BeginInvoke below. It always asks for a
		/// save and sets _isCreate3519 to false before delegating, and no shown code sets the field
		/// back to true.
		/// </summary>
		public void EditDeclaration(EdiDeclaration declaration, EdiDeclarationPage page)
		{
			_isCreate3519 = false;
			EditDeclaration(declaration, page, true, _isCreate3519);
		}

		/// <summary>
		/// Sets the editor flags first, then opens the editor only when it is not already loaded.
		/// Off the UI thread the call is posted again through the two-argument form, which resets
		/// withSave to true and create3519 to false. The editor page is activated only when
		/// page.IsAccrobatVersionOk is true.
		/// </summary>
		public void EditDeclaration(EdiDeclaration declaration, EdiDeclarationPage page, bool withSave, bool create3519)
		{
			_ediTvaEditor.WithSave = withSave;
			_ediTvaEditor.IsCreate3519 = create3519;

			if (_ediTvaEditor.IsLoaded == false)
			{
				if (DesktopManager.MainForm.InvokeRequired)
				{
					object[] param = { declaration, page };
					DesktopManager.MainForm.BeginInvoke(new EdiVatDesktopService.EdiDeclarationDelegate(EditDeclaration), param);
					return;
				}

				if (page.IsAccrobatVersionOk)
				{

					DesktopManager.ActivatePage("tvaEditor");
					_ediTvaHelper.EditDeclaration(declaration, page);
				}
			}
		}

		/// <summary>
		/// Sets the title before activating the viewer page, then loads the URL for the given type.
		/// </summary>
		public void ShowViewer(string url, string title, EdiDeclarationDeclarationTypeEnum type)
		{
			_ediShowView.TitleBar = title;
			DesktopManager.ActivatePage("showViewer");
			_ediShowView.ViewData(url, type);
		}

		/// <summary>
		/// Creates and starts the task worker on first use, as RefreshAll, GetStatus and
		/// _sendDeclaration also do, then queues an Init task.
		/// </summary>
		public void InitBase()
		{
			if (_taskThread == null)
			{
				IEdiDeclarationManager decManager = _mainManager.DeclarationManager;
				_taskThread = new TaskThread(DesktopManager.MainForm, decManager, this);
				_taskThread.Start();
			}
			_taskThread.QueueInit();
		}

		/// <summary>
		/// Queues a refresh-all. Its outcome reaches the main form through
		/// BackgroundThreadRefreshAllEndDelegate.
		/// </summary>
		public void RefreshAll()
		{
			IEdiDeclarationManager decManager = _mainManager.DeclarationManager;
			if (_taskThread == null)
			{
				_taskThread = new TaskThread(DesktopManager.MainForm, decManager, this);
				_taskThread.Start();
			}
			_taskThread.QueueRefreshAll();
		}

		public void CancelProcessStatus()
		{
			if (_taskThread != null)
			{
				_taskThread.CancelProcessStatus();
			}
		}

		/// <summary>
		/// True while a send or status task for the id is pending. The queue queries below all
		/// return false until the worker exists.
		/// </summary>
		public bool IsDeclarationSending(string declarationId)
		{
			if (_taskThread == null)
				return false;
			return _taskThread.HasTask(declarationId);
		}

		public bool IsDeclarationInQueue()
		{
			if (_taskThread == null)
				return false;

			return _taskThread.IsDeclarationInQueue();
		}

        // DSIJ
        public bool IsIjssInscriptionInQueue()
        {
            if (_taskThread == null)
                return false;

            return _taskThread.IsIjssInscriptionInQueue();
        }

		public bool IsDeclarationUpdating(string declId)
		{
			if (_taskThread == null)
				return false;
			return _taskThread.IsDeclarationUpdating(declId);
		}

		/// <summary>
		/// A null declaration queues a status request with no id.
		/// </summary>
		public void GetStatus(EdiDeclaration declaration)
		{
			IEdiDeclarationManager decManager = _mainManager.DeclarationManager;
			if (_taskThread == null)
			{
				_taskThread = new TaskThread(DesktopManager.MainForm, decManager, this);
				_taskThread.Start();
			}
			if (declaration != null)
			{
				_taskThread.QueueGetStatus(declaration.SBMId);
			}
			else
				_taskThread.QueueGetStatus(null);
		}

		public void ShowDeclarations()
		{
			DesktopManager.ActivatePage(_pageId);
		}
		#endregion

		#region private method
		/// <summary>
		/// Same as RefreshAllPages but without rebuilding the portal URL.
		/// </summary>
		private void _refreshAllPages()
		{
			if (DesktopManager.MainForm.InvokeRequired)
				DesktopManager.MainForm.Invoke(new RefreshAllPagesDelegate(DesktopManager.MainForm.RefreshAllPages));
			else
				DesktopManager.MainForm.RefreshAllPages();
		}

		// Selectionne le groupe par rapport au type de la declaration
		private void _selectGroupPanelDeclaration(EdiDeclarationDeclarationTypeEnum type)
		{
			// Off the UI thread the call is posted with BeginInvoke and returns at once. On the UI
			// thread it restores a minimized window, switches to the Déclarations panel when
			// another panel is shown, and selects the type in the page's tree.
			if (DesktopManager.MainForm.InvokeRequired)
			{
				object[] param = { type };
				DesktopManager.MainForm.BeginInvoke(new EdiVatDesktopService.SelectGroupPanelDeclarationDelegate(_selectGroupPanelDeclaration), param);
				return;
			}

			// Restore If Minimized
			if (DesktopManager.MainForm.WindowState == FormWindowState.Minimized)
				DesktopManager.MainForm.WindowState = FormWindowState.Normal;

			if (DesktopManager.MainForm.CurrentPanelName != "Déclarations")
				DesktopManager.MainForm.SelectGroupPanel("Déclarations", type.ToString());
			_declarationPage.ManageTreeViewTypeDeclaration(type);
		}

		/// <summary>
		/// Runs on LaunchThread. The main form is briefly made topmost to bring it forward. When no
		/// connection has been tested and the login is unverified, a portal login is created first
		/// and the send follows with the login treated as verified. When the login is verified,
		/// untested, and the configuration asks for a test, the test dialog runs first. Otherwise
		/// SendDeclaration is called directly.
		/// </summary>
		private void _separatedPostDeclaration(EdiDeclaration declaration, bool verifiedLogin)
		{
			try
			{
				_bringMainFormToFront();
				_bringMainFormToBack();
				EaiConfigurationInfo configurationInfo = _sharedManager.LoadConnexionConfiguration();
				// ConnectionTested is a shared flag on EaiShellDesktopService. It is set before
				// the send, so once it is true later declarations skip both the login prompt and
				// the test.
				if (EaiShellDesktopService.ConnectionTested == false && !verifiedLogin)
				{
					if (DesktopManager.MainForm.CreatePortalLogin(declaration.SerialNumber))
					{
						InitAuthorizationPortalUrl();
						EaiShellDesktopService.ConnectionTested = true;
						if (SendDeclaration(declaration, true) == true)
							_updatePageUI();
					}
					else
					{
						_refreshAllPages();
					}
				}
				else if(EaiShellDesktopService.ConnectionTested == false && configurationInfo.ConnectionTest == true && verifiedLogin!=false)
				{
                    EaiShellDesktopService.ConnectionTested = true;
					EdiConnectionTestDialog dialog = null;

				    DialogResult dialogResult;
					if (DesktopManager.MainForm.InvokeRequired)
					{
						// The dialog is created and shown on the UI thread through Invoke, which
						// blocks this worker until the user closes it.
						dialog = (EdiConnectionTestDialog)DesktopManager.MainForm.Invoke(new ControlCreateConnectionTestDialogDelegate(_controlConnectionTestDialog));
						object[] param = { DesktopManager.MainForm };
						dialogResult = (DialogResult)DesktopManager.MainForm.Invoke(new ControlShowDialog(dialog.ShowDialog), param);
					}
					else
					{
						dialog = _controlConnectionTestDialog();
						dialogResult = dialog.ShowDialog(DesktopManager.MainForm);
					}
					
					if (dialogResult == DialogResult.OK)
					{
						// OK runs the connection test with the dialog as parent, and a failure
						// refreshes the pages without sending. Any other answer sends anyway.
						bool isConnexionExist = EaiShellDesktopService.TestConnection(DesktopManager.MainForm, _sharedManager, dialog, configurationInfo);
						if (isConnexionExist)
						{
							if (SendDeclaration(declaration, true) == true)
								_updatePageUI();
						}
						else
						{
							_refreshAllPages();
						}
					}
					else if(SendDeclaration(declaration, verifiedLogin) == true)
						_updatePageUI();

					// The dialog's keep-test choice is written back and the configuration saved.
					configurationInfo.ConnectionTest = dialog.KeepConnectionTest;
					_sharedManager.SaveConnexionConfiguration(configurationInfo);
				}
				else if (SendDeclaration(declaration, verifiedLogin) == true)
				{
					_updatePageUI();
				}
			}
			catch (Exception exception)
			{
				// On failure the application is allowed to close again, an error event is logged
				// for the declaration, and the exception is rethrown wrapped, which makes
				// LaunchThread retry.
				DesktopManager.MainForm.AllowedApplicationToClose(true, true);
				VallaraLog.Exception(exception);
                EaiCacheContainer.MainManager.SharedManager.LogEvent("Exception", 
					declaration.Description,
					_mainManager.DeclarationManager.GetDeclarationTypeName(declaration.Type), 
					EaiEventLogSeverityEnum.Error, EdiDesktopStringsBase.SendDeclarationFailure, exception.Message, new VallaraTimestamp());

				throw new VallaraException(exception, EdiDesktopStringsBase.SendDeclarationFailure);
			}
		}

		/// <summary>
		/// Builds the module's UI once: one declarations group item per type, with optional types
		/// gated by capabilities, the DSN sub-groups, the DSIJ contracts page when IJSS is usable,
		/// and the portal navigator. Layout is suspended while items are added. The editor and
		/// viewer pages are created and registered afterwards, and the portal URLs are set last.
		/// </summary>
		private void _displayUI()
		{
			if (_isMainGroupBarFilled)
				return;
			DesktopManager.MainForm.SuspendLayout();
			DeclarationResources decRes = new DeclarationResources();

			// One EdiDeclarationPage is the control of every declaration item. Each item's Tag
			// tells the page which type or natures to show.
			_declarationPage = new EdiDeclarationPage(this, _mainManager);
			int idImgDefaultPortal = -1;
			Image imgDefaultPortal = null;
			string strTextDefaultPortal = "";
			EaiGroupViewItemInfo groupViewItemInfo = null;

			groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
				EdiDesktopStringsBase.IconAllLabel);
			groupViewItemInfo.LargeImageList  = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = 0;
			groupViewItemInfo.Control = _declarationPage;
			groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.Unknown;
			// The all-types item uses image 0 and Tag Unknown. Its id is kept in _pageId so the
			// page can be activated later.
			_pageId = DesktopManager.AddGroupViewItem(groupViewItemInfo, true);

			groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager), 
				EdiDesktopStringsBase.IconTvaLabel);
			groupViewItemInfo.LargeImageList  = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = 1;
			groupViewItemInfo.Control = _declarationPage;
			groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiTva;
			DesktopManager.AddGroupViewItem(groupViewItemInfo, false);

			// TDFC
			groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager), EdiDesktopStringsBase.IconTdfcLabel);
			groupViewItemInfo.LargeImageList  = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = 1;
			groupViewItemInfo.Control = _declarationPage;
			groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiTdfc;
			DesktopManager.AddGroupViewItem(groupViewItemInfo, false);

            // DUCS
            groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager), EdiDesktopStringsBase.IconDucsLabel);
            groupViewItemInfo.LargeImageList = decRes.LargeImageList;
            groupViewItemInfo.SmallImageList = decRes.SmallImageList;
            groupViewItemInfo.ImageIndex = 1;
            groupViewItemInfo.Control = _declarationPage;
            groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiDucs;
            DesktopManager.AddGroupViewItem(groupViewItemInfo, false);

            // DADS-U
			groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager), 
				EdiDesktopStringsBase.IconDadsLabel);
			groupViewItemInfo.LargeImageList  = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = 1;
			groupViewItemInfo.Control = _declarationPage;
			groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiDads;
			DesktopManager.AddGroupViewItem(groupViewItemInfo, false);

            // DUE
            if (DeclarationCapabilities.Instance.IsUsabledDue())
            {
                groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
                    EdiDesktopStringsBase.IconDueLabel);
                groupViewItemInfo.LargeImageList = decRes.LargeImageList;
                groupViewItemInfo.SmallImageList = decRes.SmallImageList;
                groupViewItemInfo.ImageIndex = 1;
                groupViewItemInfo.Control = _declarationPage;
                groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiDue;
                DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
            }

            // AED
            if (DeclarationCapabilities.Instance.IsUsabledAed())
            {
                groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
                    EdiDesktopStringsBase.IconAedLabel);
                groupViewItemInfo.LargeImageList = decRes.LargeImageList;
                groupViewItemInfo.SmallImageList = decRes.SmallImageList;
                groupViewItemInfo.ImageIndex = 1;
                groupViewItemInfo.Control = _declarationPage;
                groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiAttestationEmployeur;
                DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
            }

            // IJSS
            if (DeclarationCapabilities.Instance.IsUsabledIjss())
            {
                // With IJSS usable, two items are added: IJSS declarations and IJSS inscriptions.
                groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
                    EdiDesktopStringsBase.IconIjssLabel);
                groupViewItemInfo.LargeImageList = decRes.LargeImageList;
                groupViewItemInfo.SmallImageList = decRes.SmallImageList;
                groupViewItemInfo.ImageIndex = 1;
                groupViewItemInfo.Control = _declarationPage;
                groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiIjss;
                DesktopManager.AddGroupViewItem(groupViewItemInfo, false);

                // IJSS : Inscription, sera en critère de recherche
                groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
                    EdiDesktopStringsBase.IconIjssInscriptionLabel);
                groupViewItemInfo.LargeImageList = decRes.LargeImageList;
                groupViewItemInfo.SmallImageList = decRes.SmallImageList;
                groupViewItemInfo.ImageIndex = 1;
                groupViewItemInfo.Control = _declarationPage;
                groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiIjssInscription;
                DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
            }

            // DADSU V4
            if (DeclarationCapabilities.Instance.IsUsabledDadsu_Assur())
            {
                groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
                    EdiDesktopStringsBase.IconDadsu_AssurLabel);
                groupViewItemInfo.LargeImageList = decRes.LargeImageList;
                groupViewItemInfo.SmallImageList = decRes.SmallImageList;
                groupViewItemInfo.ImageIndex = 1;
                groupViewItemInfo.Control = _declarationPage;
                groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.Dadsu_Assur;
                DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
            }

			// RIB to IBAN

			if (DeclarationCapabilities.Instance.IsEdiRibToIban())
			{
				groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
					EdiDesktopStringsBase.IconRibLabel);
				groupViewItemInfo.LargeImageList = decRes.LargeImageList;
				groupViewItemInfo.SmallImageList = decRes.SmallImageList;
				groupViewItemInfo.ImageIndex = 1;
				groupViewItemInfo.Control = _declarationPage;
				groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiRibToIban;
				DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
			}

			//Edi Requete
			if (DeclarationCapabilities.Instance.IsUsabledEdiPmt())
			{
				groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
					EdiDesktopStringsBase.IconPaiementLabel);
				groupViewItemInfo.LargeImageList = decRes.LargeImageList;
				groupViewItemInfo.SmallImageList = decRes.SmallImageList;
				groupViewItemInfo.ImageIndex = 1;
				groupViewItemInfo.Control = _declarationPage;
				groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiPaiement;
				DesktopManager.AddGroupViewItem(groupViewItemInfo, false);		
			}
			
			// The request item is added in every case, unlike the payment item above.
			groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
				EdiDesktopStringsBase.IconEdiRequeteLabel);
			groupViewItemInfo.LargeImageList = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = 1;
			groupViewItemInfo.Control = _declarationPage;
			groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiRequete;
			DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
			
			//DSN
			groupViewItemInfo = new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
				EdiDesktopStringsBase.IconDsnLabel);
			groupViewItemInfo.LargeImageList = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = 1;
			groupViewItemInfo.Control = _declarationPage;
			groupViewItemInfo.Tag = EdiDeclarationDeclarationTypeEnum.EdiDsn;
			DesktopManager.AddGroupViewItem(groupViewItemInfo, false);

			// Groupe mensuelle
			DesktopManager.AddSubGroupViewItem(groupViewItemInfo,
				new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
				EdiDesktopStringsBase.IconMensuelleLabel) 
				{ 
					LargeImageList = decRes.LargeImageList,
					SmallImageList = decRes.SmallImageList,
					ImageIndex = 1,
					Control = _declarationPage,
					Tag = new List<EdiDeclarationNatureEnum>() { EdiDeclarationNatureEnum.Mensuelle }
				}, false);

			// Groupe Arrêt/Reprise de travail
			DesktopManager.AddSubGroupViewItem(groupViewItemInfo,
				new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
					EdiDesktopStringsBase.IconArretRepriseTravailLabel) 
					{ 
						LargeImageList = decRes.LargeImageList,
						SmallImageList = decRes.SmallImageList,
						ImageIndex = 1,
						Control = _declarationPage,
						Tag = new List<EdiDeclarationNatureEnum>() { EdiDeclarationNatureEnum.ArretTravail, EdiDeclarationNatureEnum.RepriseTravail }},
					false);

			// Groupe Fin de contrat de travail
			DesktopManager.AddSubGroupViewItem(groupViewItemInfo,
				new EaiGroupViewItemInfo(EdiDesktop.GetDeclarationsTag(DesktopManager),
					EdiDesktopStringsBase.IconFinContratTravailLabel) 
					{ 
						LargeImageList = decRes.LargeImageList,
						SmallImageList = decRes.SmallImageList,
						ImageIndex = 1,
						Control = _declarationPage,
						Tag = new List<EdiDeclarationNatureEnum>() { EdiDeclarationNatureEnum.FinContrat }},
					false);

			// The portal image and name come from capabilities, and the contracts page reuses the
			// same image.
			imgDefaultPortal = decRes.PortalImageList.Images
				[DeclarationCapabilities.Instance.IndexPortailImageList];
			strTextDefaultPortal = DeclarationCapabilities.Instance.AuthorizationPortalName;

			idImgDefaultPortal = DeclarationCapabilities.Instance.IndexPortailImage;

			_sharedManager.LoadConnexionConfiguration();

            // Si le parametre DSIJ n'est pas actif, la barre ni la page, ne sont affichées
		    if (!DeclarationCapabilities.Instance.IsUsabledIjss())
		    {
		        DesktopManager.MainForm.BarContratDsij.Visible = InheritableBoolean.False;
            }
            else
		    {
		        // Si Paramètre "Service dsij" activé OU "Contrat dsij" déjà existant, on affiche le navigateur et le lien de la barre.
		        // Sinon on le cache sans supprimer le navigateur (permet de garder les pages content dans le cache)
                bool bContratDsij = EaiPreferences.ContratDsij ||
		            _mainManager.DeclarationManager.GetDeclarations(
		                string.Format("Type = {0} or Type = {1}",
                            Convert.ToInt32(EdiDeclarationDeclarationTypeEnum.Ijss_Validation),
                            Convert.ToInt32(EdiDeclarationDeclarationTypeEnum.EdiIjssInscription)), null, null).Count > 0;

                // The contracts page is created whenever IJSS is usable; bContratDsij only toggles
                // the bar's visibility. For example, with the preference off but one inscription
                // stored, the bar is shown.
                _contratPage = new EaiNavigationPage(DesktopManager.MainForm, imgDefaultPortal, "", "", "Contrats DSIJ");
                groupViewItemInfo = new EaiGroupViewItemInfo(DesktopManager.SupervisionTag, "Contrats DSIJ");
		        groupViewItemInfo.LargeImageList = decRes.LargeImageList;
                groupViewItemInfo.SmallImageList = decRes.SmallImageList;
                groupViewItemInfo.ImageIndex = idImgDefaultPortal;
                groupViewItemInfo.Control = _contratPage;
                groupViewItemInfo.Tag = StandardPageEnum.DsijNavigator;

                _contratPageId = DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
                DesktopManager.MainForm.BarContratDsij.Visible = bContratDsij ? InheritableBoolean.True : InheritableBoolean.False;
            }

            // The portal navigator is created in every case and its id kept for
            // ActivateNavigatorPage.
            _navigationPage = new EaiNavigationPage(DesktopManager.MainForm, imgDefaultPortal, "", "", strTextDefaultPortal);

			groupViewItemInfo = new EaiGroupViewItemInfo(DesktopManager.SupervisionTag, 
				strTextDefaultPortal);
			groupViewItemInfo.LargeImageList  = decRes.LargeImageList;
			groupViewItemInfo.SmallImageList = decRes.SmallImageList;
			groupViewItemInfo.ImageIndex = idImgDefaultPortal;
			groupViewItemInfo.Control = _navigationPage;
			groupViewItemInfo.Tag = StandardPageEnum.Navigator;

			_navigationPageId = DesktopManager.AddGroupViewItem(groupViewItemInfo, false);
			
			// Activates the all-declarations page and marks the bar as filled, then resumes layout
			// without forcing a pass and refreshes the group bar.
			DesktopManager.ActivatePage(_pageId);
			_isMainGroupBarFilled = true;			
			DesktopManager.MainForm.ResumeLayout(false);
			DesktopManager.MainForm.RefreshGroupBar();
			// The editor and viewer are registered under the names later passed to ActivatePage:
			// tvaEditor and showViewer.
			_ediTvaEditor = new EdiTvaEditor(this);
			_ediTvaHelper = new EdiTvaHelper(this, _mainManager, _ediTvaEditor);

			DesktopManager.RegisterExternalPage("tvaEditor", _ediTvaEditor);

			_ediShowView = new EdiShowView(this);

			DesktopManager.RegisterExternalPage("showViewer", _ediShowView);
			// URL setup runs last because it writes to the navigator and contracts pages created
			// above.
			InitAuthorizationPortalUrl();
			InitContratPortalUrl();
		}

		/// <summary>
		/// Marshals to the UI thread, then only clears TopMost. The form stays in front but is no
		/// longer pinned there.
		/// </summary>
		private void _bringMainFormToBack()
		{
			Form mainForm = DesktopManager.MainForm;
			if (mainForm.InvokeRequired)
				mainForm.Invoke(new BringToBackDelegate(_bringMainFormToBack));
			else
				mainForm.TopMost = false;
		}

		/// <summary>
		/// Marshals to the UI thread, sets TopMost and brings the main form forward.
		/// </summary>
		private void _bringMainFormToFront()
		{
			Form mainForm = DesktopManager.MainForm;
			if (mainForm.InvokeRequired)
				mainForm.Invoke(new BringToFrontDelegate(_bringMainFormToFront));
			else
			{
				mainForm.TopMost = true;
				mainForm.BringToFront();
			}
		}

		/// <summary>
		/// Builds the e-mail dialog with the persistent e-mails from application settings.
		/// _sendDeclaration calls it through Invoke when it runs off the UI thread.
		/// </summary>
		private EaiNotificationEMailDialog _controlEMailDialog(ServiceTypeEnum declarationType)
		{
			return new EaiNotificationEMailDialog(declarationType, null, EaiApplicationSettings.PersistentEmails);
		}

		/// <summary>
		/// Configures the test dialog to open topmost, centred on screen and shown in the taskbar.
		/// </summary>
		private EdiConnectionTestDialog _controlConnectionTestDialog()
		{
			EdiConnectionTestDialog dialog = new EdiConnectionTestDialog();
			dialog.ShowInTaskbar = true;
			dialog.StartPosition = FormStartPosition.CenterScreen;
			dialog.TopMost = true;

			return dialog;
		}

		/// <summary>
		/// Runs on the UI thread from _postDeclaration. For Dadsu_Assur with DADSUExportTxt: Cancel
		/// cancels, Yes accepts, and No saves the body to a text file and then cancels creation. In
		/// every case the shared hook runs afterwards and Locked is cleared.
		/// </summary>
		private void _onBeforeCreateDeclaration(EdiDeclarationDeclarationTypeEnum type,
			BeforeCreateDeclarationEventArgs e)
		{
			if (type == EdiDeclarationDeclarationTypeEnum.Dadsu_Assur &&
				DeclarationCapabilities.Instance.DADSUExportTxt)
			{
				EaiDADSUConfirmDialog dialog = new EaiDADSUConfirmDialog();
				DialogResult dialogRes = dialog.ShowDialog();
				if (dialogRes == DialogResult.Cancel)
				{
					e.Canceled = BeforeCreateDeclarationEventArgsState.Canceled;
				}
				else if (dialogRes == DialogResult.No)
				{
					SaveFileDialog saveFileDialog = new SaveFileDialog();
					saveFileDialog.Filter = "Fichiers TXT (*.txt)|*.txt|Tous les fichiers (*.*)|*.*";
					string currentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Veltrano\direct\Edi Files\Dadsu";
					if (!Directory.Exists(currentDirectory))
					{
						Directory.CreateDirectory(currentDirectory);
					}

					DialogResult z = saveFileDialog.ShowDialog();
					if (z == DialogResult.OK)
					{
						string fileName = saveFileDialog.FileName;
						using (StreamWriter sw = new StreamWriter(fileName, false, VallaraCore.EncodingIso88591))
						{
							// Only a body not starting with '<' is written, as ISO-8859-1 text. An
							// XML body raises an exception, which Invoke passes back to
							// _postDeclaration.
							if (e.Body[0] != '<')
							{
								sw.Write(e.Body);
							}
							else
							{
								throw new Exception("Sauvegarde a faire");
							}
						}
					}
					e.Canceled = BeforeCreateDeclarationEventArgsState.Canceled;
				}
				else if (dialogRes == DialogResult.Yes)
				{
					e.Canceled = BeforeCreateDeclarationEventArgsState.AcceptCreation;
				}
			}

			// The shared hook runs for every type after the dialog. Clearing Locked releases the
			// wait loop in _postDeclaration.
			EaiDeclarationFile.OnBeforeCreateDeclaration(_mainManager.DeclarationManager, type, e);
			e.Locked = false;
		}

		/// <summary>
		/// Creates a declaration of the given type from a ready XML document. It shows the type's
		/// group, creates the record with timestamping on, saves the document to the declaration's
		/// file and writes its checksum. On failure a partly created declaration is unbound and
		/// deleted with its visual, and the error is shown and logged. Nothing here sends the
		/// declaration.
		/// </summary>
		public void AddDeclaration(XmlDocument doc, EdiDeclarationDeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor)
		{
			IEdiDeclarationManager decManager = _mainManager.DeclarationManager;
			EdiDeclaration declaration = null;
			try
			{
				bool isTimeStamping = true;

				bool isSage = false;

				_selectGroupPanelDeclaration(type);
				_showDeclarations(type);

				declaration = decManager.CreateDeclaration(type, _applicationInfo, _portalInfo, false, declarationInfo,
                    taxDebtor, isTimeStamping, isSage, false, DateTime.Now);
				EaiDeclarationFile declarationFile = EaiDeclarationFile.Create(decManager, declaration);
				doc.Save(declarationFile.FileName);
				declaration.WriteChecksumDeclaration();
			}
			catch (Exception x)
			{
				if (declaration != null)
				{
					_declarationPage.BindingDeleteDeclaration(declaration);
					decManager.DeleteDeclarationWithVisuel(declaration);
				}

				VallaraAlert.Error(ServiceCapabilities.Instance.FullApplicationName, x.Message);
				DesktopManager.MainForm.AllowedApplicationToClose(true, true);
				VallaraLog.Exception(x);
			}

			if (declaration != null)
			{
				_declarationPage.BindingAddUpdateDeclaration(declaration);
			}
		}

        // DSIJ - Element <Url> du xml de "subscriptions"
	    public void ShowUrl(string url)
	    {
	        // Calls itself again on the UI thread through Invoke, then shows the URL in the viewer
	        // under the DSIJ inscription title. TaskThread calls it whenever a result carries a
	        // URL.
	        EaiMainForm mainForm = DesktopManager.MainForm;
	        if (mainForm.InvokeRequired)
	        {
	            object[] param = { url };
                mainForm.Invoke(new ShowUrlDelegate(this.ShowUrl), param);
	        }
	        else
	        {
                _ediShowView.TitleBar = "Dsij Inscription";
                DesktopManager.ActivatePage("showViewer");
                _ediShowView.ViewData(url, EdiDeclarationDeclarationTypeEnum.EdiIjssInscription);
	        }
	    }

		/// <summary>
		/// Create path shared by every Post method. The first block only logs which inputs are
		/// present, names an unnamed thread and shows the type's group, and its errors are logged
		/// and ignored. The second block runs the before-create hook, creates the declaration,
		/// stores the body and checksum, then backs it up to a folder, opens the VAT editor, or
		/// queues it on LaunchThread. Returns the new id, or empty when creation was cancelled or
		/// storing the body failed.
		/// </summary>
		private string _postDeclaration(EdiDeclarationDeclarationTypeEnum type, DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool ediResponse)
		{
			IEdiDeclarationManager decManager = null;
			string decId = null;
			try
			{
				string tmpstr = declarationInfo != null ? "valeur" : "null";
				VallaraLog.Debug("_postDeclaration : declarationInfo : " + tmpstr);
				tmpstr = taxDebtor != null ? "valeur" : "null";;
				VallaraLog.Debug("_postDeclaration : taxDebtor  : " + tmpstr);
				tmpstr = body != null ? "valeur" : "null";;
				VallaraLog.Debug("_postDeclaration : body  : " + tmpstr);
				tmpstr = _applicationInfo != null ? "valeur" : "null";;
				VallaraLog.Debug("_postDeclaration : applicationInfo : " + tmpstr);
				tmpstr = _portalInfo != null ? "valeur" : "null";;
				VallaraLog.Debug("_postDeclaration : portalInfo : " + tmpstr);
				decManager = _mainManager.DeclarationManager;
				decId = string.Empty;

				// Gives an unnamed thread a random numeric name. An existing name is kept.
				if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
				{
					Random numRandom = new Random();
					Thread.CurrentThread.Name = numRandom.Next().ToString();
				}

				if (declarationInfo.Period == null)
				{
					VallaraLog.Debug("Comment " + declarationInfo.Comments + " Description:" + declarationInfo.Description + " periode null");
				}
				else
				{
					VallaraLog.Debug("Comment " + declarationInfo.Comments 
						+ "Description:" + declarationInfo.Description + " periode deb : " + declarationInfo.Period.Begin);
				}
				if (_ediTvaEditor.IsLoaded == false)
				{
					_selectGroupPanelDeclaration(type);
					_showDeclarations(type);
				}
			}
			catch (Exception ex)
			{ VallaraLog.Debug(ex); }

			try
			{
				// A login in the portal info counts as verified without asking the shared manager;
				// otherwise VerifyLogin decides. The flag travels with the queued task.
				bool hasAppInfo = _portalInfo != null && !string.IsNullOrEmpty(_portalInfo.Login);
				bool verifiedLogin = hasAppInfo || _sharedManager.VerifyLogin();
				bool isTimeStamping = true;
				BeforeCreateDeclarationEventArgs e = new BeforeCreateDeclarationEventArgs(_applicationInfo, _portalInfo, taxDebtor, declarationInfo, body);

				// Invoke runs the hook on the UI thread. e.Locked is then checked every 100 ms
				// until the hook clears it.
				DesktopManager.MainForm.Invoke(new delegateOnBeforeCreatDeclaration(_onBeforeCreateDeclaration), type, e);
				while (e.Locked == true)
				{
					Thread.Sleep(100);
				}
				// A cancelled creation returns the empty id before any record is created.
				if (e.Canceled == BeforeCreateDeclarationEventArgsState.Canceled)
				{
					return decId;
				}
				EdiDeclaration declaration = decManager.CreateDeclaration(type, _applicationInfo, _portalInfo, 
					false, declarationInfo, taxDebtor, isTimeStamping, ediResponse, false, DateTime.Now);
				// The detail grid is refreshed here only when notifications are off.
				if (!ServiceCapabilities.Instance.NotificationActive)
				{
					_declarationPage.UpdateGridDetail();
				}
				decId = declaration.SBMId;

				try
				{
					// If storing the body fails, the new record is removed and the id cleared. For
					// RIB-to-IBAN the inner exception is rethrown so its code reaches
					// PostRibToIban. Other types show a warning and end up returning an empty id.
					declaration.SetDeclarationDocument(body);
					_declarationPage.BindingAddUpdateDeclaration(declaration);
					declaration.WriteChecksumDeclaration();
				}
				catch (Exception x)
				{
					decId = string.Empty;
					_declarationPage.BindingDeleteDeclaration(declaration);
					EdiDeclarationDeclarationTypeEnum decType = declaration.Type;
					decManager.DeleteDeclarationWithVisuel(declaration);

					if (decType == EdiDeclarationDeclarationTypeEnum.EdiRibToIban)
					{
						throw x.InnerException;
					}
					else
					{
						this._showMessageError(x.Message);
					}
				}
				if (decId != string.Empty)
				{
					// The launch worker is started on the first successful creation, whatever the
					// declaration's type.
					if (_launchThread == null)
					{
						_launchThread = new LaunchThread(this);
						_launchThread.Start();
					}
					// Indirect types are backed up to their folder and rebound from the reloaded
					// record. They are never queued for sending.
					if (decManager.IsDeclarationTypeDirect(declaration.Type) == false)
					{
						_sendDeclarationToFolder(decManager, declaration);
						declaration = decManager.GetDeclaration(declaration.SBMId);
						_declarationPage.BindingAddUpdateDeclaration(declaration);
					}
					else
					{
						// For VAT with the CERFA capability, the editor opens instead of a send
						// when the PDF form preference is on or _isShowPdf finds a positive JB
						// amount. The id is then returned without queueing.
						if (DeclarationCapabilities.Instance.IsUsableCerfaTva && declaration.Type == EdiDeclarationDeclarationTypeEnum.EdiTva)
						{
							if (EaiPreferences.ShowFormulaireTVAPDF ||
							    declaration.Type == EdiDeclarationDeclarationTypeEnum.EdiTva && this._isShowPdf(body))
							{
								EditDeclaration(declaration, _declarationPage);
								return decId;
							}
						}
						// Otherwise the declaration is queued, unless preferences ask for manual
						// sending, in which case it stays as created.
						if (EaiPreferences.ManualySendDeclaration == false)
						{
							VallaraLog.Debug("Lancement de la déclaration (Empile) : " + declaration.SBMId);
							_launchThread.QueueLaunchThread(declaration, verifiedLogin);
						}
					}
				}
			}
			catch (Exception x)
			{
				DesktopManager.MainForm.AllowedApplicationToClose(true, true); //Suppression du Bloquage Edi
				VallaraLog.Exception(x);
				// An error event is logged only when an id had already been assigned.
				if (!String.IsNullOrEmpty(decId))
				{
                    EaiCacheContainer.MainManager.SharedManager.LogEvent("Exception", decId, decManager.GetDeclarationTypeName(type), EaiEventLogSeverityEnum.Error, EdiDesktopStringsBase.SendDeclarationFailure, x.Message, new VallaraTimestamp());
				}
				// Rethrown with the code only, so PostRibToIban can map it to its errorCode. Request
				// exceptions are rethrown for PostEdiRequete. Every other exception ends here, and
				// the current id is returned.
				if (x is RibToIbanException)
				{
					throw new RibToIbanException(((RibToIbanException)x).Code);
				}
				else if (x is EaiEdiRequeteDeclarationFile.EdiRequeteException)
				{
					throw;
				}
			}
			return decId;
		}

		/// <summary>
		/// Backs the declaration up to the indirect folder of its type, under a name made of the
		/// creation stamp as yyyy-MM-dd-, the SBMId and .xml, then refreshes the page. For example,
		/// id ABC gives yyyy-MM-dd-ABC.xml with the creation date filled in.
		/// </summary>
		private void _sendDeclarationToFolder(IEdiDeclarationManager declarationManager, EdiDeclaration declaration)
		{
			string parentFolderPath = declarationManager.GetDeclarationIndirectFolder(declaration.Type);
			string yearFolders = declaration.CreationStamp.Format("yyyy-MM-dd-", CultureInfo.InvariantCulture, false);

            // DSIJ
            string destinationFilePath = Path.Combine(parentFolderPath, yearFolders + declaration.SBMId + ".xml");

			declarationManager.BackupDeclarationOnDisk(declaration.SBMId, destinationFilePath, true);
			_updatePageUI();
		}

		/// <summary>
		/// Looks through the TAXE entries under DONNEES/T3310CA3/LIST_TAXE for the first one whose
		/// ID attribute is JB. A positive integer amount returns true and zero or less returns
		/// false. Text that does not parse as int also returns true. With no JB entry the result is
		/// false. For example, an amount of 120 returns true and 0 returns false.
		/// </summary>
		private bool _isShowPdf(string body)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.InnerXml = body;
			if (doc != null)
			{
				XmlNodeList nList = doc.DocumentElement.SelectNodes("DONNEES/T3310CA3/LIST_TAXE/TAXE");
				foreach (XmlNode n in nList)
				{
					foreach (XmlAttribute attr in n.Attributes)
					{
						if (attr.Name == "ID" && attr.Value == "JB")
						{
							try
							{
								int montant = int.Parse(n.InnerText);
								if (montant > 0)
									return true;
							}
							catch
							{
								return true;
							}
							return false;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Last step before the task worker. If no notification e-mail is stored, a dialog asks for
		/// one on the UI thread; cancelling shows an error and returns false. A stored address that
		/// differs from the declaration's is copied onto it. Indirect types go to the folder.
		/// Direct types are set to Send and queued on the task worker. Returns true whenever the
		/// send went ahead.
		/// </summary>
		private bool _sendDeclaration(IEdiDeclarationManager declarationManager, EdiDeclaration declaration)
		{
			ServiceTypeEnum decType = declarationManager.ConvertServiceTypeFromAdaptor(declaration.Type);
			string email = _sharedManager.GetNotificationEMails(decType, declaration.SBMId);
			if (string.IsNullOrEmpty(email))
			{
				EaiNotificationEMailDialog dialog = null;
				DialogResult result;
				if (DesktopManager.MainForm.InvokeRequired)
				{
					dialog = (EaiNotificationEMailDialog)DesktopManager.MainForm.Invoke(
						new ControlCreateEMailDialogDelegate(_controlEMailDialog), 
						new object[] { decType });
					result = (DialogResult)DesktopManager.MainForm.Invoke(new ControlShowDialog(dialog.ShowDialog), new object[] { DesktopManager.MainForm });
				}
				else
				{
					dialog = _controlEMailDialog(decType);
					result = dialog.ShowDialog(DesktopManager.MainForm);
				}
				if (result == DialogResult.OK)
				{
					// A persistent address is stored for the service type alone; otherwise it is
					// tied to this declaration id.
					_sharedManager.CreateNotificationEmail(decType, dialog.EMail, dialog.PersistentEmail, dialog.PersistentEmail ? null : declaration.SBMId);
					_declarationPage.BindingAddUpdateDeclaration(declaration);
				}
				else
				{
					VallaraAlert.Error(DeclarationCapabilities.Instance.FullApplicationName, EdiDesktopStringsBase.SendDeclarationCanceled);
					return false;
				}
			}
			if (email != null && email.Equals(declaration.NotificationEmail, StringComparison.CurrentCulture) == false)
				declaration.UpdateDeclarationNotificationEmail(email);

			if (declarationManager.IsDeclarationTypeDirect(declaration.Type) == false)
			{
				_sendDeclarationToFolder(declarationManager, declaration);
			}
			else
			{
				if (_taskThread == null)
				{
					_taskThread = new TaskThread(DesktopManager.MainForm, declarationManager, this);
					_taskThread.Start();
				}
				// The task thread ignores an id that is already queued. Queued, the declaration is in Send.
				declaration.UpdateFinalStatus(DeclarationBizlogStatusEnum.Send, false);
				_taskThread.QueueDeclaration(declaration.SBMId);
			}
			return true;	
		}

		/// <summary>
		/// Off the UI thread, posts itself with BeginInvoke so the caller does not wait for the
		/// warning.
		/// </summary>
		private void _showMessageError(string msg)
		{
			if (DesktopManager.MainForm.InvokeRequired)
			{
				object[] param = { msg };
				DesktopManager.MainForm.BeginInvoke(new EdiVatDesktopService.showMessageDelegate(_showMessageError), param);
			}
			else
			{
				VallaraAlert.Warning(ServiceCapabilities.Instance.FullApplicationName, msg);
			}
		}

		/// <summary>
		/// Selects the type's tree item on the UI thread, posting with BeginInvoke when needed. It
		/// then asks the desktop manager to activate that type's page from the current thread,
		/// without waiting for the selection.
		/// </summary>
		private void _showDeclarations(EdiDeclarationDeclarationTypeEnum type)
		{
			if (DesktopManager.MainForm.InvokeRequired)
			{
				object[] param = { type };
				DesktopManager.MainForm.BeginInvoke(new EdiVatDesktopService.ActivateGroupPage(_activateGroupPage), param);
			}
			else
			{
				_activateGroupPage(type);
			}
			DesktopManager.InvokeActivatePage(type);
		}

		private void _activateGroupPage(EdiDeclarationDeclarationTypeEnum type)
		{
			DesktopManager.MainForm.SelectItemTreeByType("Déclarations", type.ToString());
		}
		#endregion

		public delegate void showMessageDelegate(string s);
		#region IDisposable Members

		/// <summary>
		/// Releases the navigator, the editor helper, the editor, the viewer and the declarations
		/// page, all created by _displayUI.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_navigationPage.Dispose();
				_ediTvaHelper.Dispose();
				_ediTvaEditor.Dispose();
				_ediShowView.Dispose();
				_declarationPage.Dispose();
			}
		}

		/// <summary>
		/// Standard dispose pattern: disposes with disposing set to true and suppresses
		/// finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
