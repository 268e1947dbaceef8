/*
 * Static wrappers around the document management version-control API and its settings. Each method
 * resolves the remote IDmsVersionControlApi (or IRecordApi or IAdminApi) through CallableFactory
 * at the moment of the call, so no connection or state is kept between calls. Most methods log the
 * exception together with the method name and then rethrow it with throw, which keeps the original
 * stack trace; ShowCategory and GetCategories instead swallow errors and return a fallback.
 * Downloads and uploads go through DocumentHelper, which splits the content into chunks and calls
 * back into the API once for each chunk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.Dms.Lib.Api;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Mobile.Model.Media;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Session;

namespace CyroTix.Mobile.Helper.Managers {
	public static class DmsManager {

		///<summary>
		/// Adds new document to dms. Please see all parameters for their representation in the manager view.a
		/// A new version control record will be created with it.
		///</summary>
		public static StateTableReader AddNewDocument(FileInformation document) {
			try {
				// The clock is read once, so the creation and check-in timestamps below share the
				// same hour and minute; seconds are not passed on, because Intervall gets only the
				// hour and the minute.
				var now = DateTime.Now;
				var timeNow = new Intervall(now.Hour, now.Minute);
				// date and time are nullable forms of that same moment. date is passed twice, and
				// timeNow and time hold equal values, for example 14:37 in both.
				DateTime? date = now;
				Intervall? time = new Intervall(date.Value.Hour, date.Value.Minute);
				// The default check-in comment is the German default text of the term
				// TermsDefinitions.Dms.CheckedIn, read from the first settings accessor.
				var defaultCheckInComment = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.Dms.CheckedIn", LHLangs.German, null, null).DefaultValue;
				// The target folder is the installation's data path, looked up with the install id
				// of the current thread's security token, followed by a DMS subfolder. The size is
				// passed divided by 1024, so a FileSize of 5120 is sent as 5.
				return CallableFactory.Call<IDmsVersionControlApi>().CreateDocument
					(null, DocumentType.DMS, Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), "DMS"), document.FilePath, document.FileName, null, null, document.FileSize / 1024, document.FileExtension, defaultCheckInComment, date, timeNow, date, time, document.Category, false, false);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "unable to add new document, Method: AddNewDocument");
				throw;
			}
		}

		/// <summary>
		/// Attaches a given existing document to an existing record. Please see param description for further details.
		/// A new transaction will be created which you have to open.
		/// </summary>
		public static StateTableTransReader AttachExistedDocument(StateTableKey key, StateTableKey documentKey) {
			try {
				return CallableFactory.Call<IDmsVersionControlApi>().CreateLink(key, documentKey, null, null, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "unable to attach existing document, Method: AttachExistedDocument");
				throw;
			}
		}

		/// <summary>
		/// De-Attaches a given existing document to an existing record. Please see param description for further details.
		/// A new transaction will be created which you have to open.
		/// The attached document will not be deleted, it will only be deleted from the entered record and will keep its state.
		/// </summary>
		public static System.Collections.Generic.IList<CyroTix.Toolkit.Exceptions.SysError> DeAttachDocument(StateTableKey documentKey, StateTableKey key) {
			try {
				// Here documentKey comes first and key second, the reverse of the order
				// AttachExistedDocument passes to CreateLink. The list of errors from DeleteLink
				// is returned to the caller unchanged.
				return CallableFactory.Call<IDmsVersionControlApi>().DeleteLink(documentKey, key, null, null, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "unable to deattach document, Method: DeAttachDocument");
				throw;
			}
		}

		public static IEnumerable GetAttachedDocuments(Guid? changeRangeGuid, StateTableKey key) {
			try {
				// changeRangeGuid may be null. The result is the untyped sequence from
				// BuildDocumentList, so callers must cast its items themselves.
				return CallableFactory.Call<IDmsVersionControlApi>().BuildDocumentList(null, changeRangeGuid, null, key);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "unable to get attached documents, Method: GetAttachedDocuments");
				throw;
			}
		}

		public static byte[] GetDocumentAsArray(Guid guId, Guid? changeRangeGuid, string revision = null) {
			try {

				// View turns the document, at the given revision if one is passed, into download
				// information. DownloadDocumentChunks then calls the lambda once per chunk, and
				// each call resolves the API again to fetch that piece.
				return DocumentHelper.DownloadDocumentChunks(CallableFactory.Call<IDmsVersionControlApi>().View(null, changeRangeGuid, guId, null, revision), (chunkDownloadInfo) =>
					CallableFactory.Call<IDmsVersionControlApi>().GetRequestedFileChunk(chunkDownloadInfo));
			} catch(Exception) {
				throw;
			}
		}

		public static void UploadDocument(byte[] data, Guid documentGuid, string filePath, string comment = null) {
			try {
				// DocumentHelper slices data and invokes the lambda for each chunk; every chunk is
				// committed with the same document guid, file path and comment. The lambda always
				// returns true, so a failing Commit shows up only as an exception, which is logged
				// below and rethrown.
				DocumentHelper.UploadDocumentChunks(data, (chunkUploadInfo, chunk) => {
					
					CallableFactory.Call<IDmsVersionControlApi>().Commit(documentGuid, filePath, chunkUploadInfo, chunk, comment, null, null);
					return true;
				});
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "Method: UploadDocument");
				throw;
			}
		}

		public static List<Document> GetExistedDocumentsByHash(string hashString) {
			try {
				return CallableFactory.Call<IDmsVersionControlApi>().BuildDocumentListByHash(null, hashString);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "Method: GetExistedDocumentsByHash");
				throw;
			}
		}

		public static StateTableReader GetDocument(Guid guid) {
			try {
				return CallableFactory.Call<IDmsVersionControlApi>().GetDocument(guid, null);
			} catch(Exception ex) {
				// The guid is part of the log text, so a failure can be traced to a specific
				// document.
				LogWrapper.LogException(ex, $"Method: {nameof(GetDocument)}(guid:{guid})");
				throw;
			}
		}

		public static VersionControlState GetLastVersionControlState(StateTableKey documentKey) {
			try {
				return CallableFactory.Call<IDmsVersionControlApi>().GetLastVersionControlState(documentKey, null, null);
			} catch(Exception ex) {
				// The null-conditional access keeps the log call itself from throwing when
				// documentKey is null.
				LogWrapper.LogException(ex, $"Method: {nameof(GetLastVersionControlState)}(documentKey.UniqueId:{documentKey?.UniqueId})");
				throw;
			}
		}

		public static CyroTix.Dms.Lib.Api.DmsFileRequestResponse DocumentCheckout(Guid guid, string comment, string checkoutPath) {
			try {
				return CallableFactory.Call<IDmsVersionControlApi>().Checkout(guid, comment, checkoutPath, null, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(DocumentCheckout)}(guid:{guid})");
				throw;
			}
		}

		public static System.Collections.Generic.IList<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader> DocumentCheckin(Guid guid, string comment, string checkoutPath) {
			try {
				return CyroTix.Server.Network.Lib.Callable.CallableFactory.Call<CyroTix.Dms.Lib.Api.IDmsVersionControlApi>().Revert(guid, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(DocumentCheckin)}(guid:{guid})");
				throw;
			}
		}

		/// <summary>
		/// Reverts last changes made, returns readers for tables *_ts and *_vts for further usage
		/// for example to get *_vts.Guid
		/// </summary>
		public static IList<StateTableReader> RevertDocument(Guid guid) {
			try {
				return CyroTix.Server.Network.Lib.Callable.CallableFactory.Call<CyroTix.Dms.Lib.Api.IDmsVersionControlApi>().Revert(guid, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(RevertDocument)}(guid:{guid})");
				throw;
			}
		}

		public static bool RevertDocumentToRevision(Guid guid, string revision) {
			try {
				return CyroTix.Server.Network.Lib.Callable.CallableFactory.Call<CyroTix.Dms.Lib.Api.IDmsVersionControlApi>().RevertToRevision(guid, revision, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(RevertDocumentToRevision)}(guid:{guid})");
				throw;
			}
		}

		public static CyroTix.Dms.Lib.Api.DmsFileRequestResponse PublishDocument(Guid guid, string comment, string actionPath)
		{
			try {
				return CyroTix.Server.Network.Lib.Callable.CallableFactory.Call<CyroTix.Dms.Lib.Api.IDmsVersionControlApi>().Publish(guid, comment, actionPath, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(PublishDocument)}(guid:{guid})");
				throw;
			}
		}

		public static IList<StateTableReader> ChangeDocumentVersion(Guid guid, string version, string comment) {
			try {
				return CallableFactory.Call<IDmsVersionControlApi>().ChangeVersionNumber(guid, version, comment, null, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(ChangeDocumentVersion)}(guid:{guid})");
				throw;
			}
		}

		public static IRecord GetLastRevision(StateTableKey documentKey) {
			try {
				return CyroTix.Server.Network.Lib.Callable.CallableFactory.Call<CyroTix.Dms.Lib.Api.IDmsVersionControlApi>().GetLastRevision(documentKey, null, null, null);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, $"Method: {nameof(GetLastRevision)}(documentKey.UniqueId:{documentKey?.UniqueId})");
				throw;
			}
		}

		public static bool ShowCategory() {
			try {
				// Reads the DMS.Options.Categorize flag, defaulting to false. An exception while
				// reading also gives false, so callers cannot tell a failed read from a disabled
				// setting.
				return SvoAccessManager.Instance()[0].BoolEntry("DMS.Options.Categorize", null, false);
			}
			catch(Exception) {
				//Ignore
			}
			return false;
		}

		public static IEnumerable<string> GetCategories() {
			var result = new List<string>();
			try {
				// Field 9006 of definition database 86 decides where the category names come from;
				// a catalog table takes precedence over a definition catalog.
				Field field = DefUtils.DefDb(86).FieldsFId(9006);
				if(field.Catalog != null) {
					// With a catalog table, all of its records are loaded and each one's string
					// value of field 12 becomes a category name.
					result = CallableFactory.Call<IRecordApi>().GetAllObjCat(field.Catalog.TableNo).Select(item =>
							item.Value<string>(null, 12, null)
						).ToList();
				} else if(field.DefCat != null) {
					// Without a catalog table, the descriptions of the definition catalog's
					// members are used instead.
					result = field.DefCat.DefCatMembers.Select(item =>
							item.Description.ToString()).ToList();
				}
			}
			catch(Exception ex) {
				// Errors are logged but not rethrown. result is assigned only after ToList has
				// finished, so after a failure it is still the empty list.
				LogWrapper.LogException(ex, "Method: GetCategories");
			}
			// A field with neither a catalog table nor a definition catalog also yields the empty
			// list.
			return result;
		}
	}
}
