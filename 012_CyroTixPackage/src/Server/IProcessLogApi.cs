/*
 * Declares the process log operations: listing, adding, removing, replacing and checking
 * ProcessLogItem entries, with every member carrying DataManagementCustomizerPermission. Most
 * members take installId first, but RemoveLogItemsForPath, ReplaceLogItem and CheckCriticalLogItem
 * take none, so they name no installation.
 */
using System.Collections.Generic;
using CyroTix.Package.ProcessLog;
using CyroTix.Server.Network.Lib.Attributes.Permissions;

namespace CyroTix.Package.Server {
public interface IProcessLogApi
{
	[DataManagementCustomizerPermission]
	List<ProcessLogItem> GetLogItems(
		string installId
	);

	[DataManagementCustomizerPermission]
	void AddLogItem(
		string installId,
		ProcessLogItem logItem
	);

	[DataManagementCustomizerPermission]
	void RemoveLogItem(string installId, ProcessLogItem logItem);

	[DataManagementCustomizerPermission]
	void RemoveLogItems(string installId, List<ProcessLogItem> logItems);
	
	/// <summary>
	/// Removes Items with Specific Path.
	/// </summary>
	/// <param name="path">Path to Delete</param>
	/// <param name="removeUserItems">if true will also remove logentries of files the user has changed</param>
	[DataManagementCustomizerPermission]
	void RemoveLogItemsForPath(string path, bool removeUserItems = false);

	/// <summary>
	/// Takes the old item first and the new item second.
	/// </summary>
	[DataManagementCustomizerPermission]
	void ReplaceLogItem(ProcessLogItem oldLogItem, ProcessLogItem newLogItem);

	[DataManagementCustomizerPermission]
	bool LogItemsExists(string installId);

	[DataManagementCustomizerPermission]
	bool CheckLogItem(string installId, string path);

	[DataManagementCustomizerPermission]
	bool CheckCriticalLogItem(string path);

	[DataManagementCustomizerPermission]
	void ResetLogItems(string installId);
}
}
