/*
 * Holds fixed text as static readonly fields of an internal struct: button and menu labels, two
 * text file names and a few symbol characters. Any code in the assembly reads them as R.gcName
 * without creating an instance, and no member depends on another.
 */
namespace SelbeNo
{
	/// <summary>
	/// Constant string values for translation and other constant string values.
	/// </summary>
	internal struct R
	{
		#region Translation Constants
		/// <summary>
		/// Fields are static readonly rather than const, so callers read each value at run time
		/// instead of copying it into their own compiled code.
		/// </summary>
		internal static readonly string gcAccept = "Accept";
		internal static readonly string gcActions = "Actions";
		internal static readonly string gcAdd = "Add";
		/// <summary>
		/// The spaces on both sides let the arrow sit directly between two values when text is
		/// joined.
		/// </summary>
		internal static readonly string gcArrow = " ⇨ ";
		/// <summary>
		/// These two are char, not string, so they fit where a single character is expected.
		/// </summary>
		internal static readonly char gcStockFlag = '⇩';
		internal static readonly char gcScale = '⚖';
		/// <summary>
		/// These file names carry no directory, so where the files are found depends on the path
		/// callers combine them with.
		/// </summary>
		internal static readonly string gcGlobalScripts = "GlobalScripts.txt";
		internal static readonly string gcScripts = "Scripts.txt";
		internal static readonly string gcBins = "Bins";
		internal static readonly string gcCancel = "Cancel";
		internal static readonly string gcClear = "Clear";
		internal static readonly string gcContinue = "Continue";
		internal static readonly string gcDelete = "Delete";
		internal static readonly string gcDetails = "Details";
		internal static readonly string gcEnter = "Enter";
		internal static readonly string gcExit = "Exit";
		internal static readonly string gcExpected = "Expected";
		internal static readonly string gcIC = "IC";
		internal static readonly string gcLoad = "Load";
		internal static readonly string gcPost = "Post";
		internal static readonly string gcQuantity = "Quantity";
		internal static readonly string gcRecall = "Recall";
		internal static readonly string gcRemove = "Remove";
		internal static readonly string gcReset = "Reset";
		internal static readonly string gcReturn = "Return";
		internal static readonly string gcSave = "Save";
		internal static readonly string gcScanCodes = "Scan Codes";
		internal static readonly string gcScanEntry = "Scan Entry";
		internal static readonly string gcSend = "Send";
		internal static readonly string gcSerial = "Serial";
		internal static readonly string gcSerialize = "Serialize";
		internal static readonly string gcShowwebservice = "Show webservice";
		internal static readonly string gcShow = "Show";
		internal static readonly string gcStockCodes = "Stock Codes";
		internal static readonly string gcSupportLogs = "Support Logs";
		internal static readonly string gcSystemInformation = "System Information";
		internal static readonly string gcVerify = "Verify";
		internal static readonly string gcView = "View";
		internal static readonly string gcWarehouses = "Warehouses";
		#endregion Translation Constants
	}
}
