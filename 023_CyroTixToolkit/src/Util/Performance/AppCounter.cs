namespace CyroTix.Toolkit.Util.Performance
{

	#region enum AppCounter

	/// <summary>
	/// list of appcounters sweetdynamic uses for performance measurement.
	/// </summary>
	public enum AppCounter
	{
		/// <summary>
		/// no counter, only for validation purpose
		/// </summary>
		None,

		// ==================================================================================================================================
		//
		// communication
		// ==================================================================================================================================

		/// <summary>
		/// bytes the server/client sent via binary communication
		/// </summary>
		[AppCounterDescriptionAttribute ("bytes the server/client sent via binary communication", AppCounterValueType.Bytes)]
		BytesSend,
		/// <summary>
		/// bytes the server/client received via binary communication
		/// </summary>
		[AppCounterDescriptionAttribute ("bytes the server/client received via binary communication", AppCounterValueType.Bytes)]
		BytesRecv,
		/// <summary>
		/// time the server/client spent serializing data for binary communication
		/// </summary>
		[AppCounterDescriptionAttribute ("time the server/client spent serializing data for binary communication", AppCounterValueType.TimeInTicks)]
		SerializedTime,
		/// <summary>
		/// how often the server/client serialized data for binary communication (one serialization per server call)
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the server/client serialized data for binary communication (one serialization per server call)")]
		SerializeCounter,
		/// <summary>
		/// deserialize average
		/// </summary>
		[AppCounterDescriptionAttribute ("deserialize average", SerializedTime, SerializeCounter)]
		SerializeAverage,
		/// <summary>
		/// time the server/client spent deserializing data for binary communication
		/// </summary>
		[AppCounterDescriptionAttribute ("time the server/client spent deserializing data for binary communication", AppCounterValueType.TimeInTicks)]
		DeserializedTime,
		/// <summary>
		/// how often the server/client deserialized data for binary communication (one deserialization per server call)
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the server/client deserialized data for binary communication (one deserialization per server call)")]
		DeserializeCounter,
		/// <summary>
		/// deserialize average
		/// </summary>
		[AppCounterDescriptionAttribute ("deserialize average", DeserializedTime, DeserializeCounter)]
		DeserializeAverage,
		/// <summary>
		/// time the client had to wait till the server answered a binary communication call
		/// </summary>
		[AppCounterDescriptionAttribute ("time the client had to wait till the server answered a binary communication call", AppCounterValueType.TimeInTicks)]
		WaitForServerTime,
		/// <summary>
		/// how often the server was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the server was triggered")]
		WaitForServerCounter,

		// ==================================================================================================================================
		//
		// DbApi
		// ==================================================================================================================================

		/// <summary>
		/// time for select queries
		/// </summary>
		[AppCounterDescriptionAttribute ("time for select queries", AppCounterValueType.TimeInTicks)]
		ExecuteQueryTime,			// total time for  exeuteInternal
		/// <summary>
		/// counter for select queries
		/// </summary>
		[AppCounterDescriptionAttribute ("counter for select queries")]
		ExecuteQueryCounter,		// total count for executeInternal calls
		/// <summary>
		/// count for update/insert queries
		/// </summary>
		[AppCounterDescriptionAttribute ("count for update/insert queries")]
		ExecuteNonQueryCounter,		// total cound for update/insert queries
		/// <summary>
		/// select queries average
		/// </summary>
		[AppCounterDescriptionAttribute("select queries average", ExecuteQueryTime, ExecuteQueryCounter)]
		ExecuteQueryAverage,
		/// <summary>
		/// time for update/insert queries
		/// </summary>
		[AppCounterDescriptionAttribute ("time for update/insert queries", AppCounterValueType.TimeInTicks)]
		ExecuteNonQueryTime,		// total time for update/insert queries
		/// <summary>
		/// update/insert queries average
		/// </summary>
		[AppCounterDescriptionAttribute ("update/insert queries average", ExecuteNonQueryTime, ExecuteNonQueryCounter)]
		ExecuteNonQueryAverage,     // ExecuteNonQueryTime/ExecuteNonQueryCounter

		/// <summary>
		/// count for dblayer transformation
		/// </summary>
		[AppCounterDescriptionAttribute ("count for dblayer transformation")]
		DbLayerTransformCounter,	// count the DBLayer transformation counter
		/// <summary>
		/// time for dblayer transformation
		/// </summary>
		[AppCounterDescriptionAttribute ("time for dblayer transformation", AppCounterValueType.TimeInTicks)]
		DbLayerTransformTime,		// count the timing
		/// <summary>
		/// dblayer transformation average
		/// </summary>
		[AppCounterDescriptionAttribute ("dblayer transformation average", DbLayerTransformTime, DbLayerTransformCounter)]
		DbLayerTransformAverage,	// count the average

		// ==================================================================================================================================
		//
		// general performance data
		// ==================================================================================================================================

		/// <summary>
		/// time for application start excluding dll load time
		/// </summary>
		[AppCounterDescriptionAttribute ("time for application start excluding dll load time", AppCounterValueType.TimeInTicks)]
		ApplicationStart,			// time for application start excluding dll load time!

		// ==================================================================================================================================
		//
		// cardfactory performance data
		// ==================================================================================================================================

		/// <summary>
		/// time to display a card
		/// </summary>
		[AppCounterDescriptionAttribute ("time to display a card", AppCounterValueType.TimeInTicks)]
		CardShowTime,					// time to display a card

		// ==================================================================================================================================
		//
		// scripting performance data
		// ==================================================================================================================================

		/// <summary>
		/// time spent compiling rules
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent compiling rules", AppCounterValueType.TimeInTicks)]
		CompilationTime,		// execution time

		/// <summary>
		/// count for compilation of rules
		/// </summary>
		[AppCounterDescriptionAttribute ("count for compilation of rules")]
		CompilationCounter,		// number of compilations

		/// <summary>
		/// compilation of rules average
		/// </summary>
		[AppCounterDescriptionAttribute ("compilation of rules average", CompilationTime, CompilationCounter)]
		CompilationAverage,		// total time / count

		/// <summary>
		/// count for execution of rules
		/// </summary>
		[AppCounterDescriptionAttribute ("count for execution of rules")]
		ScriptExecuteCounter,	// execution count

		/// <summary>
		/// time spent executing rules
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent executing rules", AppCounterValueType.TimeInTicks)]
		ScriptExecuteTime,		// execution time

		/// <summary>
		/// executing rules average
		/// </summary>
		[AppCounterDescriptionAttribute ("executing rules average", ScriptExecuteTime, ScriptExecuteCounter)]
		ScriptExecuteAverage,	// total time /  count

		// ==================================================================================================================================
		//
		// svo performance data
		// ==================================================================================================================================

		/// <summary>
		/// how often svos were read
		/// </summary>
		[AppCounterDescriptionAttribute ("how often svos were read")]
		SvoReadCounter,	// count for loading a svo

		/// <summary>
		/// svo read time
		/// </summary>
		[AppCounterDescriptionAttribute ("svo read time", AppCounterValueType.TimeInTicks)]
		SvoReadTime,	// how long did it take for loading the svo

		/// <summary>
		/// svo read average
		/// </summary>
		[AppCounterDescriptionAttribute ("svo read average", SvoReadTime, SvoReadCounter)]
		SvoReadAverage,	// load time/ count

		// ==================================================================================================================================
		//
		// statetable performance data
		// ==================================================================================================================================

		/// <summary>
		/// number of statetables in the StateTableManager
		/// </summary>
		[AppCounterDescriptionAttribute ("number of statetables in the StateTableManager")]
		StateTableCacheCount,	// number of statetables in the cache

		/// <summary>
		/// how often a statetable was loaded from the server
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a statetable was loaded from the server")]
		StateTableRetrieveCount,	// load count

		/// <summary>
		/// time spent loading statetables
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent loading statetables", AppCounterValueType.TimeInTicks)]
		StateTableRetrieveTime,	// load time

		/// <summary>
		/// time spent loading statetables average
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent loading statetables average", StateTableRetrieveTime, StateTableRetrieveCount)]
		StateTableRetrieveAverage,

		// ==================================================================================================================================
		//
		// sap performance data
		// ==================================================================================================================================

		/// <summary>
		/// how many sap event were received
		/// </summary>
		[AppCounterDescriptionAttribute ("how many sap event were received")]
		SapEventProcessCounter,	// count for howmany sap events were received (include deleted)

		/// <summary>
		/// time used for sap events
		/// </summary>
		[AppCounterDescriptionAttribute ("time used for sap events", AppCounterValueType.TimeInTicks)]
		SapEventProcessTime,	// time for sap events "cost" on server

		/// <summary>
		/// how often sap was called
		/// </summary>
		[AppCounterDescriptionAttribute ("how often sap was called")]
		SapCallCounter,			// count for sap trigger, to benchmark if getting it up from here would be a good idea

		/// <summary>
		/// time spent for sap calls
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for sap calls", AppCounterValueType.TimeInTicks)]
		SapCallTime,			// time for sap trigger

		// ==================================================================================================================================
		//
		// dbsession counters
		// ==================================================================================================================================

		/// <summary>
		/// number of active users (including system users like heartbeat)
		/// </summary>
		[AppCounterDescriptionAttribute ("number of active users (including system users like heartbeat)")]
		ActiveSessions,		// count the number of normal/sap authenticated users

		/// <summary>
		/// number of active datamanagement users (including commandline)
		/// </summary>
		[AppCounterDescriptionAttribute ("number of active datamanagement users (including commandline)")]
		ActiveAdminSessions,// count the number of admin authenticateduser (datamanagement , commandline), to give some hints if the server should be stopped

		// ==================================================================================================================================
		//
		// memory performance data (mostly for server)
		// ==================================================================================================================================

		/// <summary>
		/// current private memory size
		/// </summary>
		[AppCounterDescriptionAttribute ("current private memory size", AppCounterValueType.Bytes)]
		PrivateMemorySize64,

		/// <summary>
		/// peak memory size
		/// </summary>
		[AppCounterDescriptionAttribute ("peak memory size", AppCounterValueType.Bytes)]
		PeakPagedMemorySize64,

		/// <summary>
		/// paged memory size
		/// </summary>
		[AppCounterDescriptionAttribute ("paged memory size", AppCounterValueType.Bytes)]
		PagedMemorySize64,

		/// <summary>
		/// working set size
		/// </summary>
		[AppCounterDescriptionAttribute ("working set size", AppCounterValueType.Bytes)]
		WorkingSet64,

		/// <summary>
		/// virtual memory size
		/// </summary>
		[AppCounterDescriptionAttribute ("virtual memory size", AppCounterValueType.Bytes)]
		VirtualMemorySize64,

		/// <summary>
		/// handle count
		/// </summary>
		[AppCounterDescriptionAttribute ("handle count")]
		HandleCount,

		/// <summary>
		/// number of threads
		/// </summary>
		[AppCounterDescriptionAttribute ("number of threads")]
		ThreadCount,

		/// <summary>
		/// user processor time
		/// </summary>
		[AppCounterDescriptionAttribute ("user processor time")]
		UserProcessorTime,

		/// <summary>
		/// total processor time
		/// </summary>
		[AppCounterDescriptionAttribute ("total processor time")]
		TotalProcessorTime,

		// ==================================================================================================================================
		//
		// db connection related counters
		// ==================================================================================================================================

		/// <summary>
		/// dbconnections in the ConnectionPool (excluding OleDbConnections)
		/// </summary>
		[AppCounterDescriptionAttribute ("dbconnections in the ConnectionPool (excluding OleDbConnections)")]
		ActiveDbConnections,

		// ==================================================================================================================================
		//
		// server communication caching performance data
		// ==================================================================================================================================

		/// <summary>
		/// number of entries in the server communication cache
		/// </summary>
		[AppCounterDescriptionAttribute ("number of entries in the server communication cache")]
		CallableCacheCount,

		/// <summary>
		/// how often a value was received from the callable cache
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a value was received from the callable cache")]
		CallableCacheRetrieveCounter,

		// ==================================================================================================================================
		//
		// update/insert performance data
		// ==================================================================================================================================

		/// <summary>
		/// number of records transfered from server to client due changerange usage
		/// </summary>
		[AppCounterDescriptionAttribute ("number of records transfered from server to client due changerange usage")]
		AffectedRecords,

		// ==================================================================================================================================
		//
		// dblayer performance data
		// ==================================================================================================================================

		/// <summary>
		/// usage of UTransAsTrans function (brick included)
		/// </summary>
		[AppCounterDescriptionAttribute ("usage of UTransAsTrans function (brick included)")]
		UTransAsTransCounter,

		/// <summary>
		/// time for UTransAsTrans function (brick included)
		/// </summary>
		[AppCounterDescriptionAttribute ("time for UTransAsTrans function (brick included)", AppCounterValueType.TimeInTicks)]
		UTransAsTransTime,

		/// <summary>
		/// UTransAsTrans function average
		/// </summary>
		[AppCounterDescriptionAttribute ("UTransAsTrans function average", UTransAsTransTime, UTransAsTransCounter)]
		UTransAsTransTimeAverage,

		/// <summary>
		/// usage of UTransGetOTrans function (brick included)
		/// </summary>
		[AppCounterDescriptionAttribute ("usage of UTransGetOTrans function (brick included)")]
		UTransGetOTransCounter,

		/// <summary>
		/// time for  UTransGetOTrans function (brick included)
		/// </summary>
		[AppCounterDescriptionAttribute ("time for  UTransGetOTrans function (brick included)", AppCounterValueType.TimeInTicks)]
		UTransGetOTransTime,

		/// <summary>
		/// UTransGetOTrans function average
		/// </summary>
		[AppCounterDescriptionAttribute ("UTransGetOTrans function average", UTransGetOTransTime, UTransGetOTransCounter)]
		UTransGetOTransAverage,

		/// <summary>
		/// TransAssignedUTrans counter
		/// </summary>
		[AppCounterDescriptionAttribute ("TransAssignedUTrans counter")]
		TransAssignedUTransCounter,

		/// <summary>
		/// TransAssignedUTrans time
		/// </summary>
		[AppCounterDescriptionAttribute ("TransAssignedUTrans time", AppCounterValueType.TimeInTicks)]
		TransAssignedUTransTime,

		/// <summary>
		/// TransAssignedUTrans average
		/// </summary>
		[AppCounterDescriptionAttribute ("TransAssignedUTrans average", TransAssignedUTransTime, TransAssignedUTransCounter)]
		TransAssignedUTransAverage,

		/// <summary>
		/// usage of TransUTrans function (brick included)
		/// </summary>
		[AppCounterDescriptionAttribute ("usage of TransUTrans function (brick included)")]
		TransUTransCounter,

		/// <summary>
		/// time for  TransUTrans function (brick included)
		/// </summary>
		[AppCounterDescriptionAttribute ("time for  TransUTrans function (brick included)", AppCounterValueType.TimeInTicks)]
		TransUTransTime,

		/// <summary>
		/// TransUTrans function average
		/// </summary>
		[AppCounterDescriptionAttribute ("TransUTrans function average", TransUTransTime, TransUTransCounter)]
		TransUTransAverage,

		/// <summary>
		/// count of executeinternal (includes times for calling derived rules)
		/// </summary>
		[AppCounterDescriptionAttribute ("count of executeinternal (includes times for calling derived rules)")]
		ExecuteInternalCounter,

		/// <summary>
		/// time spent executeinternal (includes times for calling derived rules)
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent executeinternal (includes times for calling derived rules)", AppCounterValueType.TimeInTicks)]
		ExecuteInternalTime,

		/// <summary>
		/// executeinternal average (includes times for calling derived rules)
		/// </summary>
		[AppCounterDescriptionAttribute ("executeinternal average (includes times for calling derived rules)", ExecuteInternalTime, ExecuteInternalCounter)]
		ExecuteInternalAverage,

		// ==================================================================================================================================
		//
		// locking performance data
		// ==================================================================================================================================

		/// <summary>
		/// count for locking records
		/// </summary>
		[AppCounterDescriptionAttribute ("count for locking records")]
		LockCounter,

		/// <summary>
		/// time spent for locking records
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for locking records", AppCounterValueType.TimeInTicks)]
		LockTime,

		/// <summary>
		/// locking records average
		/// </summary>
		[AppCounterDescriptionAttribute ("locking records average", LockTime, LockCounter)]
		LockAverage,

		// ==================================================================================================================================
		//
		// lock avoidance performance data
		// ==================================================================================================================================

		/// <summary>
		/// count for primary key lookup
		/// </summary>
		[AppCounterDescriptionAttribute ("count for primary key lookup")]
		PrimaryKeyLookup,

		/// <summary>
		/// count for successful primary key lookup
		/// </summary>
		[AppCounterDescriptionAttribute ("count for successful primary key lookup")]
		PrimaryKeyLookupResolved,

		/// <summary>
		/// count for objcat creation
		/// </summary>
		[AppCounterDescriptionAttribute ("count for objcat creation")]
		ObjCatCreated,

		/// <summary>
		/// count for trans creation
		/// </summary>
		[AppCounterDescriptionAttribute ("count for trans creation")]
		TransCreated,

		/// <summary>
		/// count for utrans creation
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans creation")]
		UTransCreated,

		/// <summary>
		/// count for objcat updates
		/// </summary>
		[AppCounterDescriptionAttribute ("count for objcat updates")]
		ObjCatUpdated,

		/// <summary>
		/// count for trans updates
		/// </summary>
		[AppCounterDescriptionAttribute ("count for trans updates")]
		TransUpdated,

		/// <summary>
		/// count for utrans updates
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans updates")]
		UTransUpdated,

		/// <summary>
		/// count for utrans lookups
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans lookups")]
		UTransKeyLookup,

		/// <summary>
		/// count for utrans lookups that were successful
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans lookups that were successful")]
		UTransKeyLookupResolved,

		/// <summary>
		/// count for utrans lookups
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans lookups")]
		ObjCatLookup,

		/// <summary>
		/// count for utrans lookups that were successful
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans lookups that were successful")]
		ObjCatLookupResolved,

		/// <summary>
		/// count for utrans lookups
		/// </summary>
		[AppCounterDescriptionAttribute ("count for utrans lookups")]
		RuleCacheLookup,

		/// <summary>
		/// count for rule cache lookups
		/// </summary>
		[AppCounterDescriptionAttribute ("count for rule cache lookups")]
		RuleCacheLookupResolved,

		/// <summary>
		/// time for rule cache lookups
		/// </summary>
		[AppCounterDescriptionAttribute ("time for rule cache lookups", AppCounterValueType.TimeInTicks)]
		RuleCacheTime,

		// ==================================================================================================================================
		//
		// importframework performance data
		// ==================================================================================================================================

		/// <summary>
		/// update series element count
		/// </summary>
		[AppCounterDescriptionAttribute ("update series element count")]
		UpdateSeriesElementCounter,

		/// <summary>
		/// update series element time
		/// </summary>
		[AppCounterDescriptionAttribute ("update series element time")]
		UpdateSeriesElementTime,

		/// <summary>
		/// import prepare statetable count
		/// </summary>
		[AppCounterDescriptionAttribute ("import prepare statetable count")]
		ImportPrepareStateTableCounter,

		/// <summary>
		/// import preate statetable time
		/// </summary>
		[AppCounterDescriptionAttribute ("import preate statetable time", AppCounterValueType.TimeInTicks)]
		ImportPrepareStateTableTime,

		/// <summary>
		/// import preate statetable average
		/// </summary>
		[AppCounterDescriptionAttribute ("import preate statetable average", ImportPrepareStateTableTime, ImportPrepareStateTableCounter)]
		ImportPrepareStateTableAverage,

		/// <summary>
		/// changerange insert count
		/// </summary>
		[AppCounterDescriptionAttribute ("changerange insert count")]
		ChangeRangeInsertCounter,

		/// <summary>
		/// changerange insert time
		/// </summary>
		[AppCounterDescriptionAttribute ("changerange insert time", AppCounterValueType.TimeInTicks)]
		ChangeRangeInsertTime,

		/// <summary>
		/// changerange insert average
		/// </summary>
		[AppCounterDescriptionAttribute ("changerange insert average", ChangeRangeInsertTime, ChangeRangeInsertCounter)]
		ChangeRangeInsertAverage,

		/// <summary>
		/// changerange clone count
		/// </summary>
		[AppCounterDescriptionAttribute ("changerange clone count")]
		ChangeRangeCloneCounter,

		/// <summary>
		/// changerange clone time
		/// </summary>
		[AppCounterDescriptionAttribute ("changerange clone time", AppCounterValueType.TimeInTicks)]
		ChangeRangeCloneTime,

		/// <summary>
		/// changerange clone average
		/// </summary>
		[AppCounterDescriptionAttribute ("changerange clone average", ChangeRangeCloneTime, ChangeRangeCloneCounter)]
		ChangeRangeCloneAverage,
		/// <summary>
		/// count of server changeranges
		/// </summary>
		[AppCounterDescriptionAttribute ("count of server changeranges")]
		ServerChangeRangeCounter,

		// ==================================================================================================================================
		//
		// startup performance data
		// ==================================================================================================================================

		/// <summary>
		/// time till user clicked on loging
		/// </summary>
		[AppCounterDescriptionAttribute ("time till user clicked on loging", AppCounterValueType.TimeInTicks)]
		WaitForLogin,

		/// <summary>
		/// time for loading the ribbon
		/// </summary>
		[AppCounterDescriptionAttribute ("time for loading the ribbon", AppCounterValueType.TimeInTicks)]
		RibbonTime,

		/// <summary>
		/// time for loading the main window configuration
		/// </summary>
		[AppCounterDescriptionAttribute ("time for loading the main window configuration", AppCounterValueType.TimeInTicks)]
		ConfigurationTime,

		/// <summary>
		/// time spent for uilayout
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for uilayout", AppCounterValueType.TimeInTicks)]
		UiLayout,

		/// <summary>
		/// time spent for main entry
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for main entry", AppCounterValueType.TimeInTicks)]
		MainEntry,

		/// <summary>
		/// time spent for main window constructor
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for main window constructor", AppCounterValueType.TimeInTicks)]
		MainWindowConstructor,

		/// <summary>
		/// time spent for client main
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for client main", AppCounterValueType.TimeInTicks)]
		AppMain,
		/// <summary>
		/// number of rights settings sets
		/// </summary>
		[AppCounterDescriptionAttribute ("number of rights settings sets")]
		RightSettingsCount,
		/// <summary>
		/// selection build query time
		/// </summary>
		[AppCounterDescriptionAttribute ("selection build query time", AppCounterValueType.TimeInTicks)]
		SelectionBuildQueryTime,
		/// <summary>
		/// selection build query count
		/// </summary>
		[AppCounterDescriptionAttribute ("selection build query count")]
		SelectionBuildQueryCount,
		/// <summary>
		/// selection build query count
		/// </summary>
		[AppCounterDescriptionAttribute ("selection build query count")]
		SelectionBuildQueryAverage,
		/// <summary>
		/// selection query time
		/// </summary>
		[AppCounterDescriptionAttribute ("selection query time", AppCounterValueType.TimeInTicks)]
		SelectionQueryTime,
		/// <summary>
		/// selection query count
		/// </summary>
		[AppCounterDescriptionAttribute ("selection query count")]
		SelectionQueryCount,
		/// <summary>
		/// selection query count
		/// </summary>
		[AppCounterDescriptionAttribute ("selection query count", SelectionQueryTime, SelectionQueryCount)]
		SelectionQueryAverage,

		/// <summary>
		/// class emit time
		/// </summary>
		[AppCounterDescriptionAttribute ("class emit time", AppCounterValueType.TimeInTicks)]
		ClassEmitTime,
		/// <summary>
		/// class emit count
		/// </summary>
		[AppCounterDescriptionAttribute ("class emit count")]
		ClassEmitCount,
		/// <summary>
		/// class emit count
		/// </summary>
		[AppCounterDescriptionAttribute ("class emit count", ClassEmitTime, ClassEmitCount)]
		ClassEmitAverage,
		/// <summary>
		/// class cache scaffold time
		/// </summary>
		[AppCounterDescriptionAttribute ("class cache scaffold time", AppCounterValueType.TimeInTicks)]
		ClassCacheScaffoldTime,
		/// <summary>
		/// class cache scaffold count
		/// </summary>
		[AppCounterDescriptionAttribute ("class cache scaffold count")]
		ClassCacheScaffoldCount,
		/// <summary>
		/// class cache scaffold count
		/// </summary>
		[AppCounterDescriptionAttribute ("class cache scaffold count")]
		ClassCacheScaffoldAverage,
		/// <summary>
		/// class cache create count
		/// </summary>
		[AppCounterDescriptionAttribute ("class cache create count")]
		ClassCacheCreateCount,
		/// <summary>
		/// class cache count
		/// </summary>
		[AppCounterDescriptionAttribute ("class cache count")]
		ClassCacheCount,
		/// <summary>
		/// items in class cache count
		/// </summary>
		[AppCounterDescriptionAttribute ("items in class cache count")]
		ClassCacheItemCount,
		/// <summary>
		/// time spent for erb execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for erb execution", AppCounterValueType.TimeInTicks)]
		ErbTime,
		/// <summary>
		/// erb execution count
		/// </summary>
		[AppCounterDescriptionAttribute ("erb execution count")]
		ErbCounter,
		/// <summary>
		/// erb execution average
		/// </summary>
		[AppCounterDescriptionAttribute ("erb execution average", ErbTime, ErbCounter)]
		ErbAverage,

		/// <summary>
		/// app communication registration count
		/// </summary>
		[AppCounterDescriptionAttribute ("app communication registration count")]
		AppCommunicationCount,
		/// <summary>
		/// app communciation message sent count
		/// </summary>
		[AppCounterDescriptionAttribute ("app communciation message sent count")]
		AppCommunicationMessageCount,
		/// <summary>
		/// app communciation message sent time
		/// </summary>
		[AppCounterDescriptionAttribute ("app communciation message sent time", AppCounterValueType.TimeInTicks)]
		AppCommunicationMessageTime,
		/// <summary>
		/// app communciation message sent average
		/// </summary>
		[AppCounterDescriptionAttribute ("app communciation message sent average", AppCommunicationMessageTime, AppCommunicationMessageCount)]
		AppCommunicationMessageAverage,

		/// <summary>
		/// StringSearchCache strategy cached session count
		/// </summary>
		[AppCounterDescriptionAttribute ("StringSearchCache strategy cached session count")]
		StringSearchCacheSessionCount,
		
		/// <summary>
		/// UTransLoadingCache strategy cached session count
		/// </summary>
		[AppCounterDescriptionAttribute ("UTransLoadingCache strategy cached session count")]
		UTransLoadingCacheSessionCount,

		/// <summary>
		/// UniqueKeySearchStrategy strategy cached session count
		/// </summary>
		[AppCounterDescriptionAttribute ("UniqueKeySearchStrategy strategy cached session count")]
		UniqueKeySearchStrategyCacheSessionCount,
		
		/// <summary>
		/// query cache dictionary scaffold count
		/// </summary>
		[AppCounterDescriptionAttribute ("query cache dictionary scaffold count")]
		QueryCacheDictionaryScaffoldCount,
		/// <summary>
		/// query cache dictionary scaffold time
		/// </summary>
		[AppCounterDescriptionAttribute ("query cache dictionary scaffold time")]
		QueryCacheDictionaryScaffoldTime,
		/// <summary>
		/// query cache dictionary scaffold average
		/// </summary>
		[AppCounterDescriptionAttribute ("query cache dictionary scaffold average", QueryCacheDictionaryScaffoldTime, QueryCacheDictionaryScaffoldCount)]
		QueryCacheDictionaryScaffoldAverage,
		/// <summary>
		/// number of oledbconnections that were ever opened
		/// </summary>
		[AppCounterDescriptionAttribute ("number of oledbconnections that were ever opened")]
		OleDbConnectionOpened,
		/// <summary>
		/// number of oledbconnections that were ever closed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of oledbconnections that were ever closed")]
		OleDbConnectionClosed,
		/// <summary>
		/// data options set time
		/// </summary>
		[AppCounterDescriptionAttribute ("data options set time", AppCounterValueType.TimeInTicks)]
		DataOptionsSetTime,
		/// <summary>
		/// data options set count
		/// </summary>
		[AppCounterDescriptionAttribute ("data options set count")]
		DataOptionsSetCounter,
		/// <summary>
		/// data options set average
		/// </summary>
		[AppCounterDescriptionAttribute ("data options set average", DataOptionsSetTime, DataOptionsSetCounter)]
		DataOptionsSetAverage,
		/// <summary>
		/// data options get time
		/// </summary>
		[AppCounterDescriptionAttribute ("data options get time", AppCounterValueType.TimeInTicks)]
		DataOptionsGetTime,
		/// <summary>
		/// data options get count
		/// </summary>
		[AppCounterDescriptionAttribute ("data options get count")]
		DataOptionsGetCounter,
		/// <summary>
		/// data options get average
		/// </summary>
		[AppCounterDescriptionAttribute ("data options get average", DataOptionsGetTime, DataOptionsGetCounter)]
		DataOptionsGetAverage,

		/// <summary>
		/// time spent for processing sap events
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for processing sap events", AppCounterValueType.TimeInTicks)]
		SapGetQueuedEventsTime,
		/// <summary>
		/// number of sap events processed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of sap events processed")]
		SapGetQueuedEventsCounter,
		/// <summary>
		/// number of sap events average
		/// </summary>
		[AppCounterDescriptionAttribute ("number of sap events average", SapGetQueuedEventsTime, SapGetQueuedEventsCounter)]
		SapGetQueuedEventsAverage,

		/// <summary>
		/// time spent for processing sap delete events
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for processing sap delete events", AppCounterValueType.TimeInTicks)]
		SapDeleteQueuedEventsTime,
		/// <summary>
		/// number of sap events delete processed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of sap events delete processed")]
		SapDeleteQueuedEventsCounter,

		/// <summary>
		/// how much time was spent scaffolding the statetablemanager
		/// </summary>
		[AppCounterDescriptionAttribute ("how much time was spent scaffolding the statetablemanager", AppCounterValueType.TimeInTicks)]
		StateTableScaffoldTime,

		/// <summary>
		/// how often the statetablemanager was scaffolded
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the statetablemanager was scaffolded")]
		StateTableScaffoldCount,

		/// <summary>
		/// how often the statetablemanager was scaffolded average
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the statetablemanager was scaffolded average", StateTableScaffoldTime, StateTableScaffoldCount)]
		StateTableScaffoldAverage,

		/// <summary>
		/// time it took to close  card
		/// </summary>
		[AppCounterDescriptionAttribute ("time it took to close  card", AppCounterValueType.TimeInTicks)]
		CardClosingTime,

		/// <summary>
		/// how often a card was closed
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a card was closed")]
		CardClosingCounter,

		/// <summary>
		/// time it took to update the card
		/// </summary>
		[AppCounterDescriptionAttribute ("time it took to update the card", AppCounterValueType.TimeInTicks)]
		CardUpdate,

		/// <summary>
		/// how often the card was updated
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the card was updated")]
		CardUpdateCounter,

		/// <summary>
		/// time it took to set the card range
		/// </summary>
		[AppCounterDescriptionAttribute ("time it took to set the card range", AppCounterValueType.TimeInTicks)]
		CardSetRangeMessage,

		/// <summary>
		/// how often the card range was set
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the card range was set")]
		CardSetRangeMessageCounter,

		/// <summary>
		/// time for card rules
		/// </summary>
		[AppCounterDescriptionAttribute ("time for card rules", AppCounterValueType.TimeInTicks)]
		CardRules,

		/// <summary>
		/// how often the card rules were executed
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the card rules were executed")]
		CardRulesCounter,

		/// <summary>
		/// time for cardutrans update views
		/// </summary>
		[AppCounterDescriptionAttribute ("time for cardutrans update views", AppCounterValueType.TimeInTicks)]
		CardUtransUpdateViews,

		/// <summary>
		/// how often the cardutrans views were updated
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the cardutrans views were updated")]
		CardUtransUpdateViewsCounter,

		/// <summary>
		/// time for card factory save
		/// </summary>
		[AppCounterDescriptionAttribute ("time for card factory save", AppCounterValueType.TimeInTicks)]
		CardFactorySave,

		/// <summary>
		/// number of websession threads
		/// </summary>
		[AppCounterDescriptionAttribute ("number of websession threads")]
		WebSessionThreadCounter,

		/// <summary>
		/// number of statetables
		/// </summary>
		[AppCounterDescriptionAttribute ("number of statetables")]
		StateTableManagerCount,

		/// <summary>
		/// how long it took to load the server modules
		/// </summary>
		[AppCounterDescriptionAttribute ("how long it took to load the server modules", AppCounterValueType.TimeInTicks)]
		ModulesLoadingTime,

		/// <summary>
		/// time waited for deserialization
		/// </summary>
		[AppCounterDescriptionAttribute ("time waited for deserialization", AppCounterValueType.TimeInTicks)]
		WaitForObjectDeserialize,
		
		/// <summary>
		/// how often the deserialization was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the deserialization was triggered")]
		WaitForObjectDeserializeCounter,

		/// <summary>
		/// number of registered security tokens for saving sql statements
		/// </summary>
		[AppCounterDescriptionAttribute ("number of registered security tokens for saving sql statements")]
		NavigatorSecurityTokenCounter,

		/// <summary>
		/// number of open readerrecordsets
		/// </summary>
		[AppCounterDescriptionAttribute ("number of open readerrecordsets")]
		OpenReaderRecordSetCount,

		/// <summary>
		/// number of entries in the profiler statistics
		/// </summary>
		[AppCounterDescriptionAttribute ("number of entries in the profiler statistics")]
		ProfilerStatisticsCount,

		/// <summary>
		/// number of profiler rule summaries
		/// </summary>
		[AppCounterDescriptionAttribute ("number of profiler rule summaries")]
		ProfilerRuleSummariesCount,

		/// <summary>
		/// number of profiler folder summaries
		/// </summary>
		[AppCounterDescriptionAttribute ("number of profiler folder summaries")]
		ProfilerFolderSummariesCount,

		/// <summary>
		/// number of dashboard recordercontext instances
		/// </summary>
		[AppCounterDescriptionAttribute ("number of dashboard recordercontext instances")]
		RecorderContextCount,

		/// <summary>
		/// how long it took to load svo options
		/// </summary>
		[AppCounterDescriptionAttribute ("how long it took to load svo options", AppCounterValueType.TimeInTicks)]
		SvoLoadTime,

		/// <summary>
		/// how often svo settings were loaded
		/// </summary>
		[AppCounterDescriptionAttribute ("how often svo settings were loaded")]
		SvoLoadCount,

		/// <summary>
		/// how often a cron brick rule was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a cron brick rule was triggered")]
		CronRulesCount,

		/// <summary>
		/// time spent in cron rule execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in cron rule execution", AppCounterValueType.TimeInTicks)]
		CronRulesTime,

		/// <summary>
		/// how often a hourly brick rule was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a hourly brick rule was triggered")]
		HourlyRulesCount,

		/// <summary>
		/// time spent in hourly rule execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in hourly rule execution", AppCounterValueType.TimeInTicks)]
		HourlyRulesTime,

		/// <summary>
		/// how often a daily brick rule was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a daily brick rule was triggered")]
		DailyRulesCount,

		/// <summary>
		/// time spent in daily rule execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in daily rule execution", AppCounterValueType.TimeInTicks)]
		DailyRulesTime,

		/// <summary>
		/// how often a weekly brick rule was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a weekly brick rule was triggered")]
		WeeklyRulesCount,

		/// <summary>
		/// time spent in weekly rule execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in weekly rule execution", AppCounterValueType.TimeInTicks)]
		WeeklyRulesTime,

		/// <summary>
		/// how often a monthly brick rule was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a monthly brick rule was triggered")]
		MonthlyRulesCount,

		/// <summary>
		/// time spent in monthly rule execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in monthly rule execution", AppCounterValueType.TimeInTicks)]
		MonthlyRulesTime,

		/// <summary>
		/// how often a yearly brick rule was triggered
		/// </summary>
		[AppCounterDescriptionAttribute ("how often a yearly brick rule was triggered")]
		YearlyRulesCount,

		/// <summary>
		/// time spent in yearly rule execution
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in yearly rule execution", AppCounterValueType.TimeInTicks)]
		YearlyRulesTime,

		/// <summary>
		/// number of task queued through the TaskApi
		/// </summary>
		[AppCounterDescriptionAttribute ("number of task queued through the TaskApi")]
		TaskQueuedCount,

		/// <summary>
		/// number of tasks processed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of tasks processed")]
		TaskProcessedCount,

		/// <summary>
		/// time used to process tasks
		/// </summary>
		[AppCounterDescriptionAttribute ("time used to process tasks", AppCounterValueType.TimeInTicks)]
		TaskProcessedTime,

		/// <summary>
		/// time used to process tasks average
		/// </summary>
		[AppCounterDescriptionAttribute ("time used to process tasks average", TaskProcessedTime, TaskProcessedCount)]
		TaskProcessedAverage,

		/// <summary>
		/// number of items in the sequence cache
		/// </summary>
		[AppCounterDescriptionAttribute ("number of items in the sequence cache")]
		SequenceCacheCount,

		/// <summary>
		/// sequence cache strategy hit count
		/// </summary>
		[AppCounterDescriptionAttribute ("sequence cache strategy hit count")]
		SequenceCacheStrategyCount,

		/// <summary>
		/// sequence cache strategy hit total time
		/// </summary>
		[AppCounterDescriptionAttribute ("sequence cache strategy hit total time", AppCounterValueType.TimeInTicks)]
		SequenceCacheStrategyTime,

		/// <summary>
		/// sequence cache strategy average time
		/// </summary>
		[AppCounterDescriptionAttribute ("sequence cache strategy average time", SequenceCacheStrategyTime, SequenceCacheStrategyCount)]
		SequenceCacheStrategyAverage,

		/// <summary>
		/// number of barcodes printed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of barcodes printed")]
		PrintBarCodeTime,

		/// <summary>
		/// time spent to print barcodes
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent to print barcodes", AppCounterValueType.TimeInTicks)]
		PrintBarCodeCount,

		/// <summary>
		/// number of cards printed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of cards printed")]
		PrintCardTime,

		/// <summary>
		/// time spent to print cards
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent to print cards", AppCounterValueType.TimeInTicks)]
		PrintCardCount,

		/// <summary>
		/// number of cardstacks printed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of cardstacks printed")]
		PrintCardStackTime,

		/// <summary>
		/// time spent to print cardstacks
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent to print cardstacks", AppCounterValueType.TimeInTicks)]
		PrintCardStackCount,

		/// <summary>
		/// number of custom printed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of custom printed")]
		PrintCustomTime,

		/// <summary>
		/// time spent to print custom
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent to print custom", AppCounterValueType.TimeInTicks)]
		PrintCustomCount,

		/// <summary>
		/// number of lists printed
		/// </summary>
		[AppCounterDescriptionAttribute ("number of lists printed")]
		PrintListTime,

		/// <summary>
		/// time spent to print lists
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent to print lists", AppCounterValueType.TimeInTicks)]
		PrintListCount,

		/// <summary>
		/// how often the dms list for a record was build
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the dms list for a record was build count", AppCounterValueType.Count)]
		BuildDmsListCount,

		/// <summary>
		/// how long it took to process all dms buildlist calls
		/// </summary>
		[AppCounterDescriptionAttribute ("how long it took to process all dms buildlist calls", AppCounterValueType.TimeInTicks)]
		BuildDmsListTime,

		/// <summary>
		/// average time for dms buildlist calls
		/// </summary>
		[AppCounterDescriptionAttribute ("average time for dms buildlist calls", BuildDmsListTime, BuildDmsListCount)]
		BuildDmsListAverage,

		/// <summary>
		/// how often the dms checked if entries are available for a record
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the dms checked if entries are available for a record", AppCounterValueType.Count)]
		DmsRecordExistsCount,

		/// <summary>
		/// how long it took to proces all dms entries available calls
		/// </summary>
		[AppCounterDescriptionAttribute ("how long it took to proces all dms entries available calls", AppCounterValueType.TimeInTicks)]
		DmsRecordExistsTime,

		/// <summary>
		/// average time to proces all dms entries available calls
		/// </summary>
		[AppCounterDescriptionAttribute ("average time to proces all dms entries available calls", DmsRecordExistsTime, DmsRecordExistsCount)]
		DmsRecordExistsAverage,

		/// <summary>
		/// how often the custom buttons were build
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the custom buttons were build")]
		MobileMenuBuildCount,

		/// <summary>
		/// time spent for building the custom buttons
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for building the custom buttons", AppCounterValueType.TimeInTicks)]
		MobileMenuBuildTime,

		/// <summary>
		/// how often the custom buttons were build
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the custom buttons were build")]
		MobileCustomButtonBuildCount,

		/// <summary>
		/// time spent for building the custom buttons
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for building the custom buttons", AppCounterValueType.TimeInTicks)]
		MobileCustomButtonBuildTime,

		/// <summary>
		/// time spent for building the custom buttons
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent for building the custom buttons", AppCounterValueType.TimeInTicks)]
		MobileStartTime,

		/// <summary>
		/// how often the directoryiocache rebuild its entries list
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the directoryiocache rebuild its entries list", AppCounterValueType.Count)]
		DirectoryCachedFileSystemCount,

		/// <summary>
		/// how long it took to build the directoryiocache entries list
		/// </summary>
		[AppCounterDescriptionAttribute ("how long it took to build the directoryiocache entries list", AppCounterValueType.TimeInTicks)]
		DirectoryCachedFileSystemTime,

		/// <summary>
		/// how much time was spent to build the directoryiocache on average
		/// </summary>
		[AppCounterDescriptionAttribute ("how much time was spent to build the directoryiocache on average", DirectoryCachedFileSystemTime, DirectoryCachedFileSystemCount)]
		DirectoryCachedFileSystemAverage,

		/// <summary>
		/// number of items currently in the memory cache for the StorageApi
		/// </summary>
		[AppCounterDescriptionAttribute ("number of items currently in the memory cache for the StorageApi", AppCounterValueType.Count)]
		StorageApiMemoryCacheCount,

		/// <summary>
		/// how often was the  StorageApi.RetrieveValue brick called
		/// </summary>
		[AppCounterDescriptionAttribute ("how often was the  StorageApi.RetrieveValue brick called", AppCounterValueType.Count)]
		StorageApiRetrieveCount,

		/// <summary>
		/// how much time was spent in StorageApi.RetrieveValue brick
		/// </summary>
		[AppCounterDescriptionAttribute ("how much time was spent in StorageApi.RetrieveValue brick", AppCounterValueType.TimeInTicks)]
		StorageApiRetrieveTime,

		/// <summary>
		/// average time spent in StorageApi.RetrieveValue brick
		/// </summary>
		[AppCounterDescriptionAttribute ("average time spent in StorageApi.RetrieveValue brick", StorageApiRetrieveTime, StorageApiRetrieveCount)]
		StorageApiRetrieveAverage,

		/// <summary>
		/// how many calls the mobile proxy sent to the server
		/// </summary>
		[AppCounterDescriptionAttribute ("how many calls the mobile proxy sent to the server", AppCounterValueType.Count)]
		MobProxyTotalCalls,

		/// <summary>
		/// time spent in the mobile proxy's calls to the server
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent in the mobile proxy's calls to the server", AppCounterValueType.TimeInTicks)]
		MobProxyTotalTicks,

		/// <summary>
		/// how often the mobile framework preloaded its data
		/// </summary>
		[AppCounterDescriptionAttribute ("how often the mobile framework preloaded its data", AppCounterValueType.Count)]
		Framework_Request,

		/// <summary>
		/// time spent preloading the mobile framework's data
		/// </summary>
		[AppCounterDescriptionAttribute ("time spent preloading the mobile framework's data", AppCounterValueType.TimeInTicks)]
		Framework_Preload
	}
	#endregion

	#region enum AppCounterValueType

	/// <summary>
	/// there are four kind of values
	/// - time measurement (in ticks)
	/// - data size (in bytes)
	/// - count
	/// - average
	/// </summary>
	public enum AppCounterValueType
	{
		/// <summary>
		/// a time measurement in ticks
		/// </summary>
		TimeInTicks = 0,
		/// <summary>
		/// a data quantity in bytes
		/// </summary>
		Bytes,
		/// <summary>
		/// a count
		/// </summary>
		Count,
		/// <summary>
		/// an average value
		/// </summary>
		Average
	}
	#endregion
}
