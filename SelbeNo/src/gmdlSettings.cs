/*
 * Pulls device settings from the server and applies them, then restarts the application so the new
 * values take effect. UpdateSettings checks the connection and logon first, then calls
 * UpdateSettingsAndConfig. That method downloads the ini files and the handheld config file and
 * re-reads them locally, then asks the server for an XML parameter document. UpdateFromXML walks
 * that document down to its leaf elements and hands each one to SetOne. SetOne maps each element
 * name and its attributes onto the shared Info store, with helper methods for the input, display,
 * warning and per-program groups.
 */
using System;
using SelbeNo.My;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using static SelbeNo.GlobalInfo;
using static SelbeNo.gmdlUpdate;
using static SelbeNo.gmdlMain;
using static SelbeNo.gmdlUtility;

namespace SelbeNo
{
	static class gmdlSettings
	{
		/// <summary>
		/// Entry point for a user-driven settings refresh: returns early with an error box when no
		/// server is configured or the logon check reports a problem, otherwise wraps the actual
		/// update in a progress message and a suspended registration check.
		/// </summary>
		public static void UpdateSettings()
		{
			if (string.IsNullOrEmpty(SYSPRO.Server))
			{
				Window.mBoxError("Server connection has not been setup!");
				return;
			}

			// A non-empty string from the detailed logon check is treated as the failure reason;
			// empty means the logon is usable.
			string message = SYSPRO.CheckLogonDetailed();
			if (!string.IsNullOrEmpty(message))
			{
				// mBoxCommError's boolean result decides whether the plain error box is also
				// needed, so exactly one of the two dialogs carries the reason text.
				if (!Window.mBoxCommError(@"Unable to retrieve settings: " + message, "Settings Update"))
				{
					Window.mBoxError(@"Unable to retrieve settings: " + message, "Settings Update");
				}
				return;
			}

			gblMessage.ShowMessage("Retrieving Settings");

			// Registration checking is switched off only for the span of the update and switched
			// back on afterwards; on the paths where the update returns early instead of
			// restarting, these following lines restore that state and hide the progress message.
			SYSPRO.DisableRegistrationCheck();

			UpdateSettingsAndConfig();

			SYSPRO.EnableRegistrationCheck();

			gblMessage.HideMessage();
		}

		/// <summary>
		/// Runs in a fixed order: Global.ini first, because reading it can change SystemDir, which
		/// decides where the per-user ini is saved next. Then the handheld config file, then the
		/// server parameter query. Any return before the end leaves the app running with whatever
		/// was already applied; reaching the end restarts the application.
		/// </summary>
		public static void UpdateSettingsAndConfig()
		{

			bool success = false;
			// Global.ini and HandheldConfig.xml are saved under the starting directory captured
			// here, not under SystemDir, so a SystemDir change made by ReadINI does not move them.
			string directory = StartingSystemDir;
			// Tries the Settings folder first and falls back to the INI folder only when that
			// download reports failure.
			success = RetrieveFile($@"{directory}Global.ini", $@"Settings{Path.DirectorySeparatorChar}Global.ini", string.Empty);
			if (!success)
			{
				success = RetrieveFile($@"{directory}Global.ini", $@"{"INI"}{Path.DirectorySeparatorChar}Global.ini", string.Empty);
			}
			if (success)
			{
				// SystemDir is captured before ReadINI so a changed value can be detected; only a
				// change triggers re-initialising the info database, and a failed
				// re-initialisation abandons the whole update.
				string current = SystemDir;
				ReadINI(directory + "Global.ini");
				if (SystemDir != current)
				{
					if (!InitializeInfoDatabase())
					{
						return;
					}

				}
			}

			// Computed after Global.ini is read, so it uses the possibly updated SystemDir.
			string fileUsers = SystemDir + "Velnovia.ini";
			// The remote name is a comma-separated list: the per-user file (spaces in the device
			// user name become underscores, e.g. "Bay 3" gives "Bay_3.ini") comes first, then the
			// shared Velnovia.ini. Either one is saved locally as Velnovia.ini.
			success = RetrieveFile(fileUsers, $@"Settings{Path.DirectorySeparatorChar}{gmdlUtility.DeviceUserName.Replace(" ", "_")}.ini,INI{Path.DirectorySeparatorChar}Velnovia.ini", string.Empty);
			// Second attempt swaps the Settings folder for the INI folder for the per-user file
			// while keeping the shared file as the last choice.
			if (!success)
			{
				fileUsers = SystemDir + "Velnovia.ini";
				success = RetrieveFile(fileUsers, $@"{"INI"}{Path.DirectorySeparatorChar}{gmdlUtility.DeviceUserName.Replace(" ", "_")}.ini,INI{Path.DirectorySeparatorChar}Velnovia.ini", string.Empty);
			}
			if (success)
			{
				// The parameterless ReadINI call re-reads the retrieved user file; it runs only
				// when one of the two downloads succeeded.
				ReadINI();
			}
			string configFile = directory + "HandheldConfig.xml";
			// The result of this download is stored in success but not examined before the server
			// query below, so a missing config file does not stop the update.
			success = RetrieveFile(configFile, $@"Settings{Path.DirectorySeparatorChar}HandheldConfig.xml", string.Empty);
			// The request body is built from a RequestParameters root with nothing added before
			// Close, and its XML string is sent with the query below.
			var parameter = new gclsXML("RequestParameters");
			parameter.Close();
			string retrievedSettings = SYSPRO.TryQuery("EDISCP", parameter.XMLString);
			// An empty response is the only sign of a failed query here; the comm error box is
			// shown and nothing already stored is cleared.
			if (string.IsNullOrEmpty(retrievedSettings))
			{
				Window.mBoxCommError("Unable to retrieve settings", "Settings Update");
				return;
			}

			var doc = new XmlDocument();
			try
			{
				// The response is parsed from a string reader, and a parse failure shows the
				// exception text and stops before any stored settings are touched.
				doc.Load(new StringReader(retrievedSettings));
			}
			catch (Exception ex)
			{
				Window.mBoxError("Unable to parse settings\r" + ex.Message, "Settings Update");
				return;
			}
			XmlNode subNode = null;
			// The message starts as an error and is cleared only when a Parameters element is
			// found under a top-level HandheldParameters element, so a well-formed but unexpected
			// document still ends in the error path below.
			string message = "Invalid Information Returned";
			foreach (XmlNode topNode in doc.ChildNodes)
			{
				subNode = topNode;
				if (subNode.Name == "HandheldParameters")
				{
					message = "Invalid Information Returned";
					XmlNode node = null;
					foreach (XmlNode innerNode in subNode.ChildNodes)
					{
						node = innerNode;
						if (node.Name == "Parameters")
						{
							message = string.Empty;
							// Stored settings are cleared only once a usable Parameters element is
							// in hand, just before its contents are applied; each Parameters
							// element found repeats this clear-then-apply step.
							Info.ClearTable(true);
							UpdateFromXML(node);
						}
					}
				}
			}
			// The boolean from mBoxError decides whether to stop here; the message is empty only
			// when a Parameters element was applied.
			if (Window.mBoxError(message, "Settings Update"))
			{
				return;
			}
			// Info is re-read after all SetOne calls have saved their values, then the update time
			// is recorded in memory and saved as a short-date plus long-time string under
			// SettingsUpdate.
			Info.Read(true);
			Window.mBox("New settings loaded", gblSystemName);
			gblLastSettingsUpdate = System.DateTime.Now;
			Info.SaveInfo("SettingsUpdate", System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString(), true);
			// Teardown order: clear cached forms, mark the main program form with Retry and close
			// it, drop cached images, then restart the process so every screen is rebuilt from the
			// new settings.
			My.MyProject.MyForms.ClearAllForms();
			My.MyProject.Forms.gfrmProgram.DialogResult = DialogResult.Retry;
			My.MyProject.Forms.gfrmProgram.Close();
			ImageFactory.Clear();
			Application.Restart();
		}

		/// <summary>
		/// Depth-first walk of the settings tree: an element with children is descended into
		/// recursively, and only nodes with no children reach SetOne, so group elements act as
		/// containers and the attributes of leaf elements carry the values.
		/// </summary>
		private static void UpdateFromXML(XmlNode Node)
		{
			XmlNode subNode = null;
			try
			{
				foreach (XmlNode topNode in Node.ChildNodes)
				{
					subNode = topNode;
					if (subNode.ChildNodes.Count > 0)
					{
						UpdateFromXML(subNode);
					}
					else
					{
						// Each leaf gets its own try/catch, so a bad value in one element shows an
						// error box and the walk carries on with the next sibling instead of
						// abandoning the rest of the tree.
						try
						{
							SetOne(subNode);
						}
						catch (System.Exception ex)
						{
							Window.mBoxError("Error encountered during settings update!" + CrLf + ex.Message);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Window.mBoxError(ex.Message, "Parsing Settings");
			}
		}

		/// <summary>
		/// Applies one leaf element by its name: each case loops over the element's attributes and
		/// either sets an Info property, calls an Info setter tied to a program, or saves the raw
		/// value with SaveInfo. Unknown attribute names inside a known element are usually saved
		/// generically, though some elements ignore them. Any conversion exception thrown part way
		/// through an element skips the remaining attributes of that element, because the exception
		/// leaves this method and is caught in UpdateFromXML.
		/// </summary>
		public static void SetOne(XmlNode Node)
		{
			XmlAttribute attribute = null;
			string value = string.Empty;
			string action = null;
			string code = null;
			string hash = null;
			gclsInfo.eProgram program = gclsInfo.eProgram.eUnknown;

			switch (Node.Name)
			{
				case "Registration":
					{
						// Only the Company attribute of a Registration element is used; any other
						// attribute on it is ignored.
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							if (attribute.Name == "Company")
							{
								Info.CompanyName = value;
							}
						}
						break;
					}
				// Option and RFInfo share one attribute table, so the same attribute name means
				// the same setting in either element.
				case "Option":
				case "RFInfo":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "Version":
									// Convert.ToDecimal parses with the current culture, so the
									// decimal separator in the version string has to match the
									// device culture; for example "7.1" parses as 7.1 under a
									// culture that uses a point.
									Info.SYSPROVersion = Convert.ToDecimal(value);
									break;
								case "UpdSerialLocation":
									Info.UpdSerialLocation = Info.CheckYes(value);
									break;
								case "DateToUse":
									Info.SetDateToUse(value);
									break;
								case "InitialMenu":
									// Convert.ToInt32 throws on an empty or non-numeric value,
									// which ends processing of this element's remaining
									// attributes; the start menu is also saved under InitialMenu
									// so it persists beyond this session.
									Info.StartMenu = System.Convert.ToInt32(value);
									Info.SaveInfo("InitialMenu", Info.StartMenu);
									break;
								case "Issue":
									Info.Issue = Convert.ToInt32(value);
									break;
								case "Modules":
									Info.Modules = value;
									break;
								case "Special":
									Info.Special = value;
									break;
								case "IMClear":
									Info.IMClear = Info.CheckYesNo(value);
									break;
								case "TransferMethod":
									Info.SetTransferMethod(value);
									break;
								case "FirstScan":
									Info.SetFirstScan(value);
									break;
								case "BinTable":
									Info.SetBinTable(value);
									break;
								case "StockTable":
									Info.SetStockTable(value);
									break;
								case "CaseFlag":
									Info.SetCaseFlag(value);
									break;
								case "QtyFlag":
									Info.SetQtyFlag(value);
									break;
								case "Verify":
									// Unlike the other verify flags, shipping verification is on
									// for any value except "no" in any letter case, so an empty or
									// unexpected value turns it on; the raw text is saved
									// alongside the flag.
									Info.SetVerify(gclsInfo.eProgram.eShipping, value.ToLower() != "no");
									Info.SaveInfo("VerifyOption", gclsInfo.eProgram.eShipping, value);
									break;
								case "TakeVerify":
									// Stock take, cycle counting and bulk job issue verification
									// go through CheckYes instead, and each saves its raw value
									// under VerifyOption for its own program.
									Info.SetVerify(gclsInfo.eProgram.eStockTake, Info.CheckYes(value));
									Info.SaveInfo("VerifyOption", gclsInfo.eProgram.eStockTake, value);
									break;
								case "CycleVerify":
									Info.SetVerify(gclsInfo.eProgram.eCycleCounting, Info.CheckYes(value));
									Info.SaveInfo("VerifyOption", gclsInfo.eProgram.eCycleCounting, value);
									break;
								case "VJIVerify":
									Info.SetVerify(gclsInfo.eProgram.eBulkJobIssues, Info.CheckYes(value));
									Info.SaveInfo("VerifyOption", gclsInfo.eProgram.eBulkJobIssues, value);
									break;
								case "Serials":
									Info.Serials = Info.CheckYes(value);
									break;
								case "SameSerials":
									Info.SameSerials = Info.CheckYes(value);
									break;
								case "EnableSerials":
									// EnableSerials and EnableLots are only saved as universal
									// settings here, while Serials and Lots set the live values
									// directly.
									Info.SaveInfo("EnableSerials", gclsInfo.eProgram.eUniversal, Info.CheckYes(value));
									break;
								case "SerialsByBin":
									Info.SerialsByBin = Info.CheckYes(value);
									break;
								case "Lots":
									Info.SetLots(value);
									break;
								case "EnableLots":
									Info.SaveInfo("EnableLots", gclsInfo.eProgram.eUniversal, Info.CheckYes(value));
									break;
								case "Bins":
									Info.Bins = Info.CheckYes(value);
									break;
								case "GIT":
									Info.GIT = Info.CheckYes(value);
									break;
								case "GITAuto":
									Info.GITAuto = Info.CheckYes(value);
									break;
								case "FIFO":
									Info.FIFO = Info.CheckYes(value);
									break;
								case "ECC":
									Info.SetECC(value);
									break;
								case "Warehouse":
									// Only "Ask" and "None" change the warehouse flag; any other
									// value leaves the current flag as it was.
									switch (value)
									{
										case "Ask":
											Info.WarehouseFlag = gclsInfo.eWarehouseFlags.WarehouseAsk;
											break;
										case "None":
											Info.WarehouseFlag = gclsInfo.eWarehouseFlags.WarehouseNoFlags;
											break;
									}
									break;
								case "Default":
									Info.SetWhse(value, gclsInfo.eProgram.eShipping);
									break;
								case "Screen":
									// setScreen, setStartFlag, setEndFlag and SetShowExpected take
									// the value by reference, so those setters can change the
									// local value; it is reassigned from the next attribute
									// anyway.
									Info.setScreen(ref value);
									break;
								case "ScanFirst":
									Info.setScanFirst(value);
									break;
								case "TarePackDetail":
									Info.SetDetail(value, gclsInfo.eProgram.eShipping);
									break;
								case "TareFlag":
									Info.SaveInfo("TareFlag", gclsInfo.eProgram.eShipping, value);
									break;
								case "Start":
									Info.setStartFlag(ref value);
									break;
								case "End":
									Info.setEndFlag(ref value);
									break;
								case "PackCode":
									Info.PackCode = value;
									break;
								case "PackFlag":
									Info.PackFlag = value;
									break;
								case "TareCode":
									Info.TareCode = value;
									break;
								case "DimensionCode":
									Info.DimensionCode = value;
									break;
								case "EmployeeCheck":
									Info.setEmployeeCheck = value;
									break;
								case "EmployeeScanOnly":
									Info.EmployeeScanOnly = Info.CheckYes(value);
									break;
								case "ItemTap":
									Info.setItemTap = value;
									break;
								case "QuantityTap":
									Info.setQuantityTap = value;
									break;
								case "BinTap":
									Info.setBinTap = value;
									break;
								case "OtherTap":
									Info.setOtherTap = value;
									break;
								case "Combine":
									Info.setCombine(value, gclsInfo.eProgram.eShipping);
									break;
								case "TextEntry":
									Info.setTextEntry(gclsInfo.eProgram.eShipping, value);
									break;
								case "PrinterSelection":
									Info.setPrinterSelection(value);
									break;
								case "PrinterDefault":
									// The server default printer is applied only when no printer
									// is set yet, so an existing printer choice survives a
									// settings refresh; ScaleDefault below follows the same rule
									// for the scale.
									if (string.IsNullOrEmpty(Info.Printer))
									{
										Info.SetPrinter(value, gclsInfo.eProgram.eUniversal);
									}
									break;
								case "ScaleSelection":
									Info.setScaleSelection(value);
									break;
								case "ScaleDefault":
									if (string.IsNullOrEmpty(Info.Scale))
									{
										Info.SetScale(value, gclsInfo.eProgram.eUniversal);
									}
									break;
								case "ScannerType":
									Info.setScannerType = value;
									break;
								case "ScanType":
									Info.setScanType = value;
									break;
								case "ScannerKeyCode":
									Info.setScanKeyCode(value);
									break;
								case "BoxFlag":
									Info.setBoxFlag = value;
									break;
								case "WebServices":
									Info.WebServices = value;
									break;
								case "ScanInterface":
									Info.setScanInterface(value);
									break;
								case "Operator":
									Info.OperatorCode = value;
									break;
								case "OperatorPassword":
									// Both password attributes arrive as hex text and are passed
									// through Info.HexToAscii before storing; the operator and
									// company codes are stored as given.
									Info.OperatorPassword = Info.HexToAscii(value);
									break;
								case "Company":
									Info.Company = value;
									break;
								case "CompanyPassword":
									Info.CompanyPassword = Info.HexToAscii(value);
									break;
								case "Signal":
									Info.Signal = System.Convert.ToInt32(value);
									break;
								case "Time":
									Info.Time = Info.CheckYes(value);
									break;
								case "TimeOffset":
									Info.TimeOffset = System.Convert.ToInt32(value);
									break;
								case "Tracking":
									Info.Tracking = Info.CheckYes(value);
									break;
								case "Station":
									Info.Station = value;
									break;
								case "ShipCreate":
									Info.SetCreate(value, gclsInfo.eProgram.eShipping);
									break;
								case "RecCreate":
									Info.SetCreate(value, gclsInfo.eProgram.eReceiving);
									break;
								case "TakeCreate":
									Info.SetCreate(value, gclsInfo.eProgram.eStockTake);
									break;
								case "CycleCreate":
									Info.SetCreate(value, gclsInfo.eProgram.eCycleCounting);
									break;
								case "ShipPost":
									Info.SetPost(value, gclsInfo.eProgram.eShipping);
									break;
								case "RecPost":
									Info.SetPost(value, gclsInfo.eProgram.eReceiving);
									break;
								case "TakePost":
									Info.SetPost(value, gclsInfo.eProgram.eStockTake);
									break;
								case "CyclePost":
									Info.SetPost(value, gclsInfo.eProgram.eCycleCounting);
									break;
								// All key attributes share one path: the value is mapped by
								// setKey, and the result is cast to int and saved under the
								// attribute's own name, for example a POKey value is saved under
								// "POKey".
								case "InvKey":
								case "SOKey":
								case "MDNKey":
								case "POKey":
								case "LotKey":
								case "SerialKey":
								case "JobKey":
								case "ReqKey":
								case "SupplierKey":
								case "GITKey":
								case "GRNKey":
									Info.SaveInfo(attribute.Name, (int)Info.setKey(value));
									break;
								case "RecQuantity":
									Info.SetShowExpected(ref value, gclsInfo.eProgram.eReceiving);
									break;
								case "RecWhse":
									Info.SetWhse(value, gclsInfo.eProgram.eReceiving);
									break;
								case "RecShortage":
									Info.SetShortage(value, gclsInfo.eProgram.eReceiving);
									break;
								case "RecOverage":
									Info.SetOverage(value, gclsInfo.eProgram.eReceiving);
									break;
								case "RecOveragePct":
									Info.SetOveragePct(System.Convert.ToInt32(value), gclsInfo.eProgram.eReceiving);
									break;
								case "RecReport":
									Info.setReport(value, gclsInfo.eProgram.eReceiving);
									break;
								case "RecPrinter":
									Info.SetPrinter(value, gclsInfo.eProgram.eReceiving);
									break;
								case "RecScale":
									Info.SetScale(value, gclsInfo.eProgram.eReceiving);
									break;
								case "ScanPartial":
									Info.ScanPartial = value;
									break;
								case "ScanAppend":
									Info.ScanAppend = value;
									break;
								case "CleanInterval":
									// CleanInterval, UpdateInterval and HistoryDays are saved as
									// integers and throw on non-numeric text, while CleanDays goes
									// straight onto Info.
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eUniversal, System.Convert.ToInt32(value));
									break;
								case "CleanDays":
									Info.CleanDays = System.Convert.ToInt32(value);
									break;
								case "UpdateInterval":
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eUniversal, System.Convert.ToInt32(value));
									break;
								case "Query":
									// Query is true only for the exact, case-sensitive text
									// "Server"; History below likewise needs exactly "Yes".
									Info.Query = value == "Server";
									break;
								case "AutoDepleteOrders":
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eUniversal, value);
									break;
								case "AutoDepleteKits":
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eUniversal, value);
									break;
								case "History":
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eUniversal, value == "Yes");
									break;
								case "HistoryDays":
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eUniversal, System.Convert.ToInt32(value));
									break;
								// AutoDepleteSalesOrders is matched only so it is skipped and not
								// saved by the default branch.
								case "AutoDepleteSalesOrders":
									break;
								default:
									// Unlisted attributes are still saved: a name starting with
									// "Rec", such as "RecLabel", is filed under the receiving
									// program, and anything else under eUnknown.
									program = gclsInfo.eProgram.eUnknown;
									if (attribute.Name.StartsWith("Rec"))
									{
										program = gclsInfo.eProgram.eReceiving;
									}
									Info.SaveInfo(attribute.Name, program, value);
									break;
							}
						}
						break;
					}
				case "Shipping":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "Entry":
									Info.SetOrderEntry(value, gclsInfo.eProgram.eShipping);
									break;
								case "Check":
									Info.SetOrderCheck(value, gclsInfo.eProgram.eShipping);
									break;
								// OrderEntry on a Shipping element is skipped, so it is not saved
								// by the default branch; other unlisted shipping attributes are
								// saved under the shipping program.
								case "OrderEntry":
									break;
								default:
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eShipping, value);
									break;
							}
						}
						break;
					}
				case "Receiving":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "Entry":
									Info.SetOrderEntry(value, gclsInfo.eProgram.eReceiving);
									break;
								case "Check":
									Info.SetOrderCheck(value, gclsInfo.eProgram.eReceiving);
									break;
								// Receiving adds Combine to the common Entry and Check handling;
								// the Take and Cycle elements below keep only Entry and Check and
								// save the rest per program.
								case "Combine":
									Info.setCombine(value, gclsInfo.eProgram.eReceiving);
									break;
								default:
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eReceiving, value);
									break;
							}
						}
						break;
					}
				case "Take":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "Entry":
									Info.SetOrderEntry(value, gclsInfo.eProgram.eStockTake);
									break;
								case "Check":
									Info.SetOrderCheck(value, gclsInfo.eProgram.eStockTake);
									break;
								default:
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eStockTake, value);
									break;
							}
						}
						break;
					}
				case "Cycle":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "Entry":
									Info.SetOrderEntry(value, gclsInfo.eProgram.eCycleCounting);
									break;
								case "Check":
									Info.SetOrderCheck(value, gclsInfo.eProgram.eCycleCounting);
									break;
								default:
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eCycleCounting, value);
									break;
							}
						}
						break;
					}
				case "Verify":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							// A Verify element treats only Entry specially; every other attribute
							// is saved as is under the verify program.
							if (attribute.Name == "Entry")
							{
								Info.SetOrderEntry(value, gclsInfo.eProgram.eVerify);
							}
							else
							{
								Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eVerify, value);
							}
						}
						break;
					}
				case "Issues":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								// Issues applies posting, entry, check and overage settings to
								// bulk job issues; OveragePct must be numeric or the rest of the
								// element is skipped.
								case "Post":
									Info.SetPost(value, gclsInfo.eProgram.eBulkJobIssues);
									break;
								case "Entry":
									Info.SetOrderEntry(value, gclsInfo.eProgram.eBulkJobIssues);
									break;
								case "Check":
									Info.SetOrderCheck(value, gclsInfo.eProgram.eBulkJobIssues);
									break;
								case "Overage":
									Info.SetOverage(value, gclsInfo.eProgram.eBulkJobIssues);
									break;
								case "OveragePct":
									Info.SetOveragePct(System.Convert.ToInt32(value), gclsInfo.eProgram.eBulkJobIssues);
									break;
								default:
									Info.SaveInfo(attribute.Name, gclsInfo.eProgram.eBulkJobIssues, value);
									break;
							}
						}
						break;
					}
				case "Header":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							// Only Shipment and Customer are read from a Header element, both for
							// shipping; other header attributes are ignored.
							switch (attribute.Name)
							{
								case "Shipment":
									Info.SetHeaderID(value, gclsInfo.eProgram.eShipping);
									break;
								case "Customer":
									Info.SetHeaderExtra(value, gclsInfo.eProgram.eShipping);
									break;
							}
						}
						break;
					}
				case "Display":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "OrderWidth":
									Info.WidthOrderColumn = System.Convert.ToInt32(value);
									break;
								case "ItemWidth":
									Info.WidthStockCodeColumn = System.Convert.ToInt32(value);
									break;
								case "BinWidth":
									Info.WidthBinColumn = System.Convert.ToInt32(value);
									break;
								case "ShowUOM":
									Info.ShowUOM = Info.CheckYes(value);
									break;
								case "Quantity":
									// LongQty is set only by the exact text "Long"; any other
									// value turns it off.
									Info.LongQty = value == "Long";
									break;
							}
						}
						break;
					}
				case "Button":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							value = attribute.Value;
							switch (attribute.Name)
							{
								case "Calendar":
									Info.BTNCalendar = value;
									break;
								case "Address":
									Info.BTNAddress = value;
									break;
								case "ToDo":
									Info.BTNToDo = value;
									break;
								case "Memo":
									Info.BTNMemo = value;
									break;
								case "Calculator":
									Info.BTNCalculator = value;
									break;
								case "Find":
									Info.BTNFind = value;
									break;
								case "ScrollUp":
									Info.BTNScrollUp = value;
									break;
								case "ScrollDown":
									Info.BTNScrollDown = value;
									break;
								case "Home":
									Info.BTNHome = value;
									break;
								case "Menu":
									Info.BTNMenu = value;
									break;
							}
						}
						break;
					}
				// Reads Function, Hash and Code; without a Function nothing is saved. When a Code
				// is present it is appended after a slash, so Hash "abc" with Code "7" is saved as
				// "abc/7" under the function name.
				case "Password":
					{
						action = string.Empty;
						hash = string.Empty;
						code = string.Empty;
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							switch (attribute.Name)
							{
								case "Function":
									action = attribute.Value;
									break;
								case "Hash":
									hash = attribute.Value;
									break;
								case "Code":
									code = attribute.Value;
									break;
							}
						}
						if (string.IsNullOrEmpty(action))
						{
							break;
						}
						if (!string.IsNullOrEmpty(code))
						{
							hash += "/" + code;
						}
						Info.SaveInfo("Password", action, hash);
						return;
					}

				// A script needs both Module and Action; Module must be numeric because it is
				// converted to int and cast to the program enum, so "5" selects program value 5,
				// and a non-numeric Module throws and is reported by the caller. The Code
				// attribute is read but not used in the save.
				case "Script":
					{
						action = string.Empty;
						hash = string.Empty;
						code = string.Empty;
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							switch (attribute.Name)
							{
								case "Module":
									action = attribute.Value;
									break;
								case "Action":
									hash = attribute.Value;
									break;
								case "Code":
									code = attribute.Value;
									break;
							}
						}
						if (string.IsNullOrEmpty(action) || string.IsNullOrEmpty(hash))
						{
							break;
						}
						program = (gclsInfo.eProgram)System.Convert.ToInt32(action);
						Info.SaveInfo("Script", program, hash, "Active", false);
						return;
					}
				// A Release element becomes three entries under the ship release program, keyed by
				// "Q" plus the Counter value, so Counter "3" writes Line, Question and Location
				// under "Q3". Line and Question are both required, DisplayOnly travels with the
				// Line entry and Required with the Question entry.
				case "Release":
					{
						action = string.Empty;
						string line = string.Empty;
						string question = string.Empty;
						string location = string.Empty;
						bool required = false;
						bool displayOnly = false;
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							switch (attribute.Name)
							{
								case "Counter":
									action = attribute.Value;
									break;
								case "Line":
									line = attribute.Value;
									break;
								case "Question":
									question = attribute.Value;
									break;
								case "Location":
									location = attribute.Value;
									break;
								case "Required":
									required = attribute.Value == "Yes";
									break;
								case "DisplayOnly":
									displayOnly = attribute.Value == "Yes";
									break;
							}
						}
						if (string.IsNullOrEmpty(line) || string.IsNullOrEmpty(question))
						{
							break;
						}
						Info.SaveInfo("Q" + action, "Line", gclsInfo.eProgram.eShipRelease, false, displayOnly, 0, line);
						Info.SaveInfo("Q" + action, "Question", gclsInfo.eProgram.eShipRelease, false, required, 0, question);
						Info.SaveInfo("Q" + action, "Location", gclsInfo.eProgram.eShipRelease, false, false, 0, location);
						return;
					}
				// The per-program input, X and display elements all route to shared helpers that
				// differ only in the program passed in.
				case "ShipInput":
					{
						SetInput(Node, gclsInfo.eProgram.eShipping);
						return;
					}
				case "RecInput":
					{
						SetInput(Node, gclsInfo.eProgram.eReceiving);
						return;
					}
				case "TakeInput":
					{
						SetInput(Node, gclsInfo.eProgram.eStockTake);
						return;
					}
				case "CycleInput":
					{
						SetInput(Node, gclsInfo.eProgram.eCycleCounting);
						return;
					}
				case "IssueInput":
					{
						SetInput(Node, gclsInfo.eProgram.eBulkJobIssues);
						return;
					}
				case "ShipX":
					{
						SetX(Node, gclsInfo.eProgram.eShipping);
						return;
					}
				case "RecX":
					{
						SetX(Node, gclsInfo.eProgram.eReceiving);
						return;
					}
				case "TakeX":
					{
						SetX(Node, gclsInfo.eProgram.eStockTake);
						return;
					}
				case "CycleX":
					{
						SetX(Node, gclsInfo.eProgram.eCycleCounting);
						return;
					}
				case "ShipDisplay":
					{
						SetDisplay(Node, gclsInfo.eProgram.eShipping);
						return;
					}
				case "RecDisplay":
					{
						SetDisplay(Node, gclsInfo.eProgram.eReceiving);
						return;
					}
				case "TakeDisplay":
					{
						SetDisplay(Node, gclsInfo.eProgram.eStockTake);
						return;
					}
				case "CycleDisplay":
					{
						SetDisplay(Node, gclsInfo.eProgram.eCycleCounting);
						return;
					}
				case "IssuesDisplay":
					{
						SetDisplay(Node, gclsInfo.eProgram.eBulkJobIssues);
						return;
					}
				// These group elements save every attribute under the program that SetProgram maps
				// from the element name; a name that SetProgram does not list, such as "General",
				// is saved under eUnknown.
				case "Adjustments":
				case "BinTransfers":
				case "WhseTransfers":
				case "Backflushing":
				case "DirectReceiving":
				case "JobReceipts":
				case "JobIssues":
				case "StockCodeChange":
				case "DirectStockTake":
				case "Requisitions":
				case "KitIssues":
				case "SOTransfers":
				case "Labesl":
				case "General":
				case "LPA":
				case "LPJR":
					{
						SaveAttributes(Node);
						return;
					}
				case "Warning":
					{
						SetWarning(Node);
						return;
					}
				case "Errors":
					{
						// Errors, Beeps and ScreenFlash hand each attribute name and value pair to
						// their own Info setter without checking the names here.
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							Info.SetError(attribute.Name, attribute.Value);
						}
						break;
					}
				case "Beeps":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							Info.SetBeeps(attribute.Name, attribute.Value);
						}
						break;
					}
				case "ScreenFlash":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							Info.SetScreenFlash(attribute.Name, attribute.Value);
						}
						break;
					}
				case "CFF":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							// CFF and Colors attributes are saved as universal settings under a
							// fixed category with the attribute name as the key, so each color or
							// CFF entry is stored individually.
							Info.SaveInfo("CFF", gclsInfo.eProgram.eUniversal, attribute.Name, attribute.Value);
						}
						break;
					}
				case "Colors":
					{
						foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
						{
							attribute = tempLoopVar_attribute;
							Info.SaveInfo("Color", gclsInfo.eProgram.eUniversal, attribute.Name, attribute.Value);

						}
						break;
					}
				default:
					{
						// Any element name not matched above is saved generically, which lets new
						// groups from the server be stored without code changes as long as
						// SetProgram knows the name.
						SaveAttributes(Node);
						break;
					}
			}
		}

		/// <summary>
		/// Saves every attribute of the element unchanged under the program resolved once from the
		/// element's name.
		/// </summary>
		private static void SaveAttributes(XmlNode Node)
		{
			gclsInfo.eProgram program = SetProgram(Node.Name);
			foreach (XmlAttribute attribute in Node.Attributes)
			{
				Info.SaveInfo(attribute.Name, program, attribute.Value);
			}
		}

		/// <summary>
		/// Maps an element or attribute text to a program value by exact, case-sensitive match;
		/// unmatched text returns eUnknown instead of throwing. Both "LPCK" and "LPC" map to
		/// eLPCheck.
		/// </summary>
		private static gclsInfo.eProgram SetProgram(string ProgramName)
		{
			switch (ProgramName)
			{
				case "Adjustments":
					return gclsInfo.eProgram.eAdjustments;
				case "Expenses":
					return gclsInfo.eProgram.eExpenses;
				case "Physicals":
					return gclsInfo.eProgram.ePhysicals;
				case "Receipts":
					return gclsInfo.eProgram.eReceipts;
				case "BinTransfers":
					return gclsInfo.eProgram.eBinTransfers;
				case "WhseTransfers":
					return gclsInfo.eProgram.eWhseTransfers;
				case "GITIn":
					return gclsInfo.eProgram.eGITTransferIn;
				case "Backflushing":
					return gclsInfo.eProgram.eBackFlushing;
				case "Receiving":
					return gclsInfo.eProgram.eReceiving;
				case "DirectReceiving":
					return gclsInfo.eProgram.eDirectReceiving;
				case "InspectionReceivingPO":
					return gclsInfo.eProgram.eInspectionReceiptPO;
				case "InspectionReceivingWIP":
					return gclsInfo.eProgram.eInspectionReceiptWIP;
				case "JobReceipts":
					return gclsInfo.eProgram.eJobReceipts;
				case "JobIssues":
					return gclsInfo.eProgram.eJobIssues;
				case "JobReservations":
					return gclsInfo.eProgram.eJobReservations;
				case "KitIssues":
					return gclsInfo.eProgram.eKitIssues;
				case "StockCodeChange":
					return gclsInfo.eProgram.eStockCodeChange;
				case "DirectStockTake":
					return gclsInfo.eProgram.eDirectStockTake;
				case "DirectCycleCounting":
					return gclsInfo.eProgram.eDirectCycleCounting;
				case "Requisitions":
					return gclsInfo.eProgram.eDirectRequisitions;
				case "Verify":
					return gclsInfo.eProgram.eVerify;
				case "LCT":
					return gclsInfo.eProgram.eLCTVerification;
				case "PickToLP":
					return gclsInfo.eProgram.ePickToLP;
				case "LPA":
					return gclsInfo.eProgram.eLPAcceptance;
				case "LPJR":
					return gclsInfo.eProgram.eLPJobReceipt;
				case "LPCP":
					return gclsInfo.eProgram.eLPLabels;
				case "LPAP":
					return gclsInfo.eProgram.eLPAddPlate;
				case "LPHoldOn":
					return gclsInfo.eProgram.eLPHoldOn;
				case "LPHoldOff":
					return gclsInfo.eProgram.eLPHoldOff;
				case "LPAS":
					return gclsInfo.eProgram.eLPAddStock;
				case "LPRS":
					return gclsInfo.eProgram.eLPDelStock;
				case "LPCK":
					return gclsInfo.eProgram.eLPCheck;
				case "LPU":
					return gclsInfo.eProgram.eLPUpdatePlate;
				case "LPST":
					return gclsInfo.eProgram.eLPStockTake;
				case "LPV":
					return gclsInfo.eProgram.eLPVerify;
				case "LPB":
					return gclsInfo.eProgram.eLPBinTransfers;
				case "JRLP":
					return gclsInfo.eProgram.eLPJobReceiptByLP;
				case "WALP":
					return gclsInfo.eProgram.eLPReceiptFromInspection;
				case "POLP":
					return gclsInfo.eProgram.eLPPOReceiptByLP;
				case "LPW":
					return gclsInfo.eProgram.eLPWhseTransfers;
				case "LPC":
					return gclsInfo.eProgram.eLPCheck;
				case "LPSP":
					return gclsInfo.eProgram.eLPSplit;
				case "LPM":
					return gclsInfo.eProgram.eLPMerge;
				case "LPADJ":
					return gclsInfo.eProgram.eLPAdjustments;
				case "LPJI":
					return gclsInfo.eProgram.eLPJobIssues;
				case "LPNI":
					return gclsInfo.eProgram.eLPJobIssuesNegative;
				case "SOTransfers":
					return gclsInfo.eProgram.eSOTransfers;
				case "SOAllocations":
					return gclsInfo.eProgram.eSOAllocations;
				case "SL":
					return gclsInfo.eProgram.eShipLoading;
				case "SRL":
					return gclsInfo.eProgram.eShipRelease;
				case "Labels":
					return gclsInfo.eProgram.eLabels;
				case "LPSC":
					return gclsInfo.eProgram.eLPStatusChange;
				default:
					return gclsInfo.eProgram.eUnknown;
			}

		}

		/// <summary>
		/// A warning needs a Number; without one nothing is saved. Program and Action are optional:
		/// a missing or unmapped Program leaves eUnknown, and a missing Action saves as an empty
		/// string.
		/// </summary>
		private static void SetWarning(XmlNode Node)
		{
			gclsInfo.eProgram program = gclsInfo.eProgram.eUnknown;
			string number = string.Empty;
			string action = string.Empty;
			XmlAttribute attribute = null;
			foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
			{
				attribute = tempLoopVar_attribute;
				switch (attribute.Name)
				{
					case "Program":
						program = SetProgram(attribute.Value);
						break;
					case "Number":
						number = attribute.Value;
						break;
					case "Action":
						action = attribute.Value;
						break;
				}
			}
			if (string.IsNullOrEmpty(number))
			{
				return;
			}
			Info.SaveInfo("Warning", program, number, action);
		}

		/// <summary>
		/// Every column attribute must be numeric; Convert.ToInt32 throws on other text, which
		/// stops the remaining column settings of this element. Unlisted attribute names are
		/// ignored.
		/// </summary>
		private static void SetDisplay(XmlNode Node, gclsInfo.eProgram program)
		{
			XmlAttribute attribute = null;
			foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
			{
				attribute = tempLoopVar_attribute;
				switch (attribute.Name)
				{
					case "OrderColumn":
						Info.SetOrderColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "LineColumn":
						Info.SetLineColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "StkColumn":
						Info.SetStockCodeColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "BinColumn":
						Info.SetBinColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "QtyColumn":
						Info.SetQtyColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "WhseColumn":
						Info.SetWhseColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "DescColumn":
						Info.SetDescColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "CodeColumn":
						Info.SetCodeColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
					case "LotColumn":
						Info.SetLotColumn(program, System.Convert.ToInt32(attribute.Value));
						break;
				}
			}
		}

		/// <summary>
		/// Passes each recognised input attribute's text to the matching Info setter for the given
		/// program; unlisted attributes are ignored and no value conversion happens here.
		/// </summary>
		private static void SetInput(XmlNode Node, gclsInfo.eProgram program)
		{
			XmlAttribute attribute = null;
			foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
			{
				attribute = tempLoopVar_attribute;
				switch (attribute.Name)
				{
					case "Style":
						Info.setTextEntry(program, attribute.Value);
						break;
					case "Clear":
						Info.setTextClear(program, attribute.Value);
						break;
					case "Description":
						Info.setTextDescription(program, attribute.Value);
						break;
					case "AutoSave":
						Info.setInputAutoSave(program, attribute.Value);
						break;
					case "Cartons":
						Info.setInputCartons(program, attribute.Value);
						break;
					case "CartonLabel":
						Info.setCartonLabel(program, attribute.Value);
						break;
				}
			}
		}

		/// <summary>
		/// Only the Flag and Option attributes are used, each stored for the given program as raw
		/// text.
		/// </summary>
		private static void SetX(XmlNode Node, gclsInfo.eProgram program)
		{
			XmlAttribute attribute = null;
			foreach (XmlAttribute tempLoopVar_attribute in Node.Attributes)
			{
				attribute = tempLoopVar_attribute;
				switch (attribute.Name)
				{
					case "Flag":
						Info.setXFlag(program, attribute.Value);
						break;
					case "Option":
						Info.setXOption(program, attribute.Value);
						break;
				}
			}
		}
	}
}
