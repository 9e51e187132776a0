/*
 * Builds the WinForms main menu bar of a form: top-level Query, View, Services and System menus,
 * an optional Switch menu and a scan-entry context menu, with each item's text passed through
 * GlobalInfo.Translation. AddMenu makes sure a MainMenu exists and then adds the top-level menus
 * in order. Each top-level Add method stops if an item whose text equals the requested text is
 * already on the bar. Query items are MyMenuItem instances that carry a query type. Their click
 * goes either to MenuQuery or to a handler kept in the shared static lclMenuEvent by the latest
 * AddQueries call. Most handlers open a screen and then show gmdlMain.ReturnForm again, while
 * backup and restore run on background threads.
 */
using System;
using System.IO;
using System.Linq;

namespace SelbeNo
{
	/// <summary>
	/// Static helpers that build menus and handle their clicks; all state is the single
	/// lclMenuEvent field, shared by every form that calls AddQueries.
	/// </summary>
	internal static class gmdlMenus
	{
		/// <summary>
		/// Click handler set by the most recent AddQueries call and read by AddOneQuery, so it
		/// applies to every query item added until AddQueries runs again; null means the items use
		/// MenuQuery.
		/// </summary>
		private static EventHandler lclMenuEvent;

        /// <summary>
        /// Returns the form's existing main menu, or attaches a new empty MainMenu first; every
        /// top-level Add method goes through here, so they all share one menu bar per form.
        /// </summary>
        public static System.Windows.Forms.MainMenu CreateMenu(System.Windows.Forms.Form frm)
		{
			if (frm.Menu == null)
			{
                System.Windows.Forms.MainMenu m = new System.Windows.Forms.MainMenu();
				frm.Menu = m;
			}
            return frm.Menu;
		}

		/// <summary>
		/// The order of these calls sets the left-to-right order of the top-level menus: Query,
		/// View, Services, then System.
		/// </summary>
		public static void AddMenu(System.Windows.Forms.Form frm)
		{
			gmdlMenus.CreateMenu(frm);
			gmdlMenus.AddQueries(frm);
			gmdlMenus.AddView(frm);
			gmdlMenus.AddServices(frm);
			gmdlMenus.AddHelp(frm);
		}

        /// <summary>
        /// Appends a top-level item with translated text and returns it, or returns null when an
        /// existing item's Text equals the text as passed; callers treat null as the menu already
        /// being built and add nothing to it.
        /// </summary>
        public static System.Windows.Forms.MenuItem AddTransaltedToMenu(System.Windows.Forms.Form frm, string Text)
		{
            System.Windows.Forms.MainMenu M = gmdlMenus.CreateMenu(frm);
            System.Windows.Forms.MenuItem Item = null;
			foreach (System.Windows.Forms.MenuItem i in M.MenuItems)
			{
				if (i.Text == Text)
				{
					return null;
				}
			}
			Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate(Text);
			M.MenuItems.Add(Item);
			return Item;
		}

        /// <summary>
        /// Adds a translated child item under Menu and wires ClickEvent; unlike the top-level
        /// helper it does no duplicate check, so each call adds another item.
        /// </summary>
        public static System.Windows.Forms.MenuItem AddTranslatedToSubMenu(System.Windows.Forms.MenuItem Menu, string Text, EventHandler ClickEvent)
		{
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(Text);
			Menu.MenuItems.Add(Item);
			Item.Click += ClickEvent;
			return Item;
		}

		public static void AddView(System.Windows.Forms.Form frm)
		{
            // Each item below is created, added and then wired to its handler; the order of the
            // adds is the order shown in the View menu.
            System.Windows.Forms.MenuItem M = gmdlMenus.AddTransaltedToMenu(frm, "View");
			if (M == null)
			{
				return;
			}
            System.Windows.Forms.MenuItem Item = new System.Windows.Forms.MenuItem();
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Stock Codes");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuViewStockCodes);
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(R.gcScanCodes);
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuViewCodes);
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(R.gcWarehouses);
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuViewWarehouses);
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate("Bins");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuViewBins);
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate("Lists");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuViewLists);
		}

		/// <summary>
		/// Default overload that includes the Updates entry.
		/// </summary>
		public static void AddServices(System.Windows.Forms.Form frm)
		{
			gmdlMenus.AddServices(frm, true);
		}

		/// <summary>
		/// Updates controls only whether the Updates entry appears; the other four entries are
		/// always added when the Services menu is new.
		/// </summary>
		public static void AddServices(System.Windows.Forms.Form frm, bool Updates)
		{
            System.Windows.Forms.MenuItem M = gmdlMenus.AddTransaltedToMenu(frm, "Services");
			if (M == null)
			{
				return;
			}
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Check Webservices");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuServicesCheck);
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Update Settings");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuServicesSettings);
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Setup Webservices");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuServicesSetup);
			if (Updates)
			{
                Item = new System.Windows.Forms.MenuItem();
				Item.Text = GlobalInfo.Translation.Translate("Updates");
				M.MenuItems.Add(Item);
                Item.Click += new EventHandler(MenuServicesUpdates);
			}
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Reset Screens");
			M.MenuItems.Add(Item);
            // Reset Screens clears nothing on click: it opens an asynchronous Yes/No box with No
            // as the default button and passes MenuServicesResetScreens as the callback.
            Item.Click += delegate(object s, EventArgs e)
			{
                System.Windows.Forms.MessageBoxAsync.Show("Are you sure you want to reset screen and grid settings?", "Please Confirm", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2, new Action(gmdlMenus.MenuServicesResetScreens));
			};
		}

		public static void AddHelp(System.Windows.Forms.Form frm)
		{
            // The help entries live under a top-level menu titled System.
            System.Windows.Forms.MenuItem M = gmdlMenus.AddTransaltedToMenu(frm, "System");
			if (M == null)
			{
				return;
			}
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("About");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuHelpAbout);
            // Set Printer and Set Scale appear only when the info settings select a printer or a
            // scale, so the number of entries in this menu varies.
            if (GlobalInfo.Info.PrinterSelection != gclsInfo.ePrinterSelection.eNone)
			{
                Item = new System.Windows.Forms.MenuItem();
				Item.Text = GlobalInfo.Translation.Translate("Set Printer");
				M.MenuItems.Add(Item);
                Item.Click += new EventHandler(MenuHelpSetPrinter);
			}
            if (GlobalInfo.Info.ScaleSelection != gclsInfo.eScaleSelection.None)
			{
                Item = new System.Windows.Forms.MenuItem();
				Item.Text = GlobalInfo.Translation.Translate("Set Scale");
				M.MenuItems.Add(Item);
                Item.Click += new EventHandler(MenuHelpSetScale);
			}
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(R.gcSystemInformation);
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuHelpSystem);
			bool scanTestDisabled = false;
            // The scanner test is shown greyed out unless the scanner description is exactly
            // "Windows"; a form named frmEmployee gets no scanner test entry at all.
            scanTestDisabled = Scanning.ScannerDesc != "Windows";
			if (frm.Name != "frmEmployee")
			{
				Item = new System.Windows.Forms.MenuItem();
				Item.Text = GlobalInfo.Translation.Translate("Scanner Test");
				Item.Enabled = !scanTestDisabled;
				M.MenuItems.Add(Item);
				Item.Click += new EventHandler(MenuHelpScanTest);
			}
			// This item is built without text; the Popup handler finds it by Name and sets its
			// text every time the menu opens. Example: with gblDebug false it reads the translated
			// Enable followed by the label, and after a click flips gblDebug to true the next
			// popup shows Disable.
			Item = new System.Windows.Forms.MenuItem();
			Item.Name = R.gcSupportLogs;
            M.Popup += delegate(object s, EventArgs e)
			{
                // MenuItems[name] looks the item up by its Name, so the Name set above must stay
                // equal to R.gcSupportLogs.
                System.Windows.Forms.MenuItem i = ((System.Windows.Forms.MenuItem)s).MenuItems[R.gcSupportLogs];
                string status = GlobalInfo.gblDebug ? "Disable" : "Enable";
                i.Text = GlobalInfo.Translation.Translate(status) + " " + GlobalInfo.Translation.Translate(R.gcSupportLogs);
			};
			M.MenuItems.Add(Item);
            // Clicking only toggles the shared debug flag; the visible text catches up on the next
            // popup.
            Item.Click += delegate(object s, EventArgs e)
			{
				GlobalInfo.gblDebug = !GlobalInfo.gblDebug;
			};
            // A second entry with the support logs label sends the log files through
            // MenuHelpFtpLogFiles.
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate(R.gcSupportLogs);
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuHelpFtpLogFiles);
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Backup");
            // The form is kept in Tag because MenuBackup later casts the sender's Tag to a Form
            // and calls BeginInvoke on it to get back onto that form's thread.
            Item.Tag = frm;
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuBackup);
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("Restore");
			M.MenuItems.Add(Item);
            Item.Click += new EventHandler(MenuRestore);
		}

        /// <summary>
        /// Default overload with a null handler, so the query items open gfrmQuery through
        /// MenuQuery.
        /// </summary>
        public static void AddQueries(System.Windows.Forms.Form frm)
		{
			gmdlMenus.AddQueries(frm, null);
		}

        public static void AddQueries(System.Windows.Forms.Form frm, EventHandler MenuEvent)
		{
			bool Added = false;
			// Stored before the duplicate check, so even when the Query menu already exists the
			// shared handler is replaced for any later AddOneQuery call.
			gmdlMenus.lclMenuEvent = MenuEvent;
            System.Windows.Forms.MenuItem M = gmdlMenus.AddTransaltedToMenu(frm, "Query");
			if (M == null)
			{
				return;
			}
            // Each query is added only if Authorized passes for the number given; unauthorized
            // ones are skipped without notice, so this menu can end up holding few or no queries.
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.StockCode, "Stock Codes", 19);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.SalesOrder, "Sales Orders", 20);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.DispatchNote, "Dispatch Notes", 64);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.PurchaseOrder, "Purchase Orders", 21);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.Job, "Jobs", 31);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.LotNumber, "Lot Numbers", 22);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.Serial, "Serials", 38);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.Bin, "Bins", 29);
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.PalletCarton, "Pallet/Carton", 83);
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
			Item.Text = GlobalInfo.Translation.Translate("LP Query");
			// The LP queries go into a submenu that is attached only if at least one of them was
			// authorized. The non-short-circuit | runs every AddOneQuery even after one returns
			// true, whereas || would skip the later ones. Example: if only LP Detail is
			// authorized, the first call returns true, the other three return false, and the
			// submenu is added with one child.
			if (Added | gmdlMenus.AddOneQuery(Item, gfrmQuery.eQueryType.LPDetail, "LP Detail", 52) | gmdlMenus.AddOneQuery(Item, gfrmQuery.eQueryType.LPStockCode, "LP Stock Code", 75) | gmdlMenus.AddOneQuery(Item, gfrmQuery.eQueryType.LPList, "LP Query", 53) | gmdlMenus.AddOneQuery(Item, gfrmQuery.eQueryType.LPListBySO, "LP Query by Sales Order", 74))
			{
				M.MenuItems.Add(Item);
			}
            gmdlMenus.AddOneQuery(M, gfrmQuery.eQueryType.Shipment, "Shipment", 99);
			// Default Bins and Bin Maint. are plain entries, each gated by its own permission
			// number and added after the Shipment query.
			if (GlobalInfo.Info.Authorized(17))
			{
                Item = new System.Windows.Forms.MenuItem();
				Item.Text = GlobalInfo.Translation.Translate("Default Bins");
				M.MenuItems.Add(Item);
                Item.Click += new EventHandler(MenuDefaultBin);
			}
			if (GlobalInfo.Info.Authorized(18))
			{
                Item = new System.Windows.Forms.MenuItem();
				Item.Text = GlobalInfo.Translation.Translate("Bin Maint.");
				M.MenuItems.Add(Item);
                Item.Click += new EventHandler(MenuBinMaint);
			}
		}

        /// <summary>
        /// Returns false without touching the menu when the permission check fails. Otherwise it
        /// adds a MyMenuItem, whose MyTag setter also sets the translated text, records the query
        /// type and returns true. The handler is taken from lclMenuEvent at add time, so later
        /// changes to that field do not rewire existing items.
        /// </summary>
        public static bool AddOneQuery(System.Windows.Forms.MenuItem Menu, gfrmQuery.eQueryType QueryType, string Text, int Authorize)
		{
			if (!GlobalInfo.Info.Authorized(Authorize))
			{
				return false;
			}
            gmdlMenus.MyMenuItem Item = new gmdlMenus.MyMenuItem();
            Item = new gmdlMenus.MyMenuItem();
			Item.MyTag = Text;
			Item.Query = QueryType;
			Menu.MenuItems.Add(Item);
			if (lclMenuEvent == null)
			{
                Item.Click += new EventHandler(MenuQuery);
			}
			else
			{
				Item.Click += lclMenuEvent.Invoke;
			}
			return true;
		}

        /// <summary>
        /// sender must be a MyMenuItem, as every item wired here by AddOneQuery is, or the cast
        /// throws. The query type is set on the shared gfrmQuery form before ShowDialog, so the
        /// dialog opens for that query.
        /// </summary>
        internal static void MenuQuery(object sender, EventArgs e)
		{
			gmdlMenus.MyMenuItem M = (gmdlMenus.MyMenuItem)sender;
            SelbeNo.My.MyProject.Forms.gfrmQuery.QueryType = M.Query;
			SelbeNo.My.MyProject.Forms.gfrmQuery.ShowDialog();
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
		}

        /// <summary>
        /// Builds a Switch menu of active modules to jump to, with Authorize -1 so that no
        /// permission check is made.
        /// </summary>
        public static void AddModules(System.Windows.Forms.Form frm)
		{
            System.Windows.Forms.MenuItem M = AddTransaltedToMenu(frm, "Switch");
			if (M == null)
			{
				return;
			}
            System.Windows.Forms.MenuItem licensePlating = new System.Windows.Forms.MenuItem();
            licensePlating.Text = GlobalInfo.Translation.Translate("License Plating");
			// Modules with Menu 0 go straight under Switch, except the eMenu program; any other
			// Menu value puts an active module into the License Plating submenu.
			foreach (gclsInfo.ModuleStruct Module in GlobalInfo.Info.ModuleList.Values)
			{
				if (Module.Menu == 0)
				{
                    if (Module.pCode != gclsInfo.eProgram.eMenu) { if (Module.Active) { gmdlMenus.AddOneModule(M, Module.Name, Module.pCode, -1); } }
				}
				else if (Module.Active) { AddOneModule(licensePlating, Module.Name, Module.pCode, -1); }
			}
			// The submenu is attached only when at least one module went into it.
			if (licensePlating.MenuItems.Count > 0)
			{
				M.MenuItems.Add(licensePlating);
			}
		}
        /// <summary>
        /// Skips the module that is currently running, and checks permission only when Authorize is
        /// 0 or more. The program is kept in Tag for MenuHelpSwitchModule to read back.
        /// </summary>
        public static void AddOneModule(System.Windows.Forms.Menu M, string Text, gclsInfo.eProgram Program, int Authorize) {
            if (GlobalInfo.gblProgram == Program) { return; }
			if (Authorize > -1 && !GlobalInfo.Info.Authorized(Authorize)) { return; }
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(Text);
            Item.Tag = Program;
			M.MenuItems.Add(Item);
			Item.Click += new EventHandler(MenuHelpSwitchModule);
		}

        private static void MenuDefaultBin(object sender, EventArgs e)
		{
			// The screen makes itself the return form as it activates: the one before it is
			// shown again.
			System.Windows.Forms.Form Return = gmdlMain.ReturnForm;
			SelbeNo.My.MyProject.Forms.frmDefaultBin.ShowDialog();
            if (Return != null)
            {
                Return.Show();
            }
		}

        private static void MenuBinMaint(object sender, EventArgs e)
		{
			// The screen makes itself the return form as it activates: the one before it is
			// shown again.
			System.Windows.Forms.Form Return = gmdlMain.ReturnForm;
			SelbeNo.My.MyProject.Forms.frmBins.ShowDialog();
            if (Return != null)
            {
                Return.Show();
            }
		}

        /// <summary>
        /// Shows the splash as the About screen.
        /// </summary>
        private static void MenuHelpAbout(object sender, EventArgs e)
		{
			gmdlMain.ShowSplash();
            // ReturnForm is read after the screen closes, so it is whatever form is registered at
            // that moment; when it is null nothing is shown.
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
		}

        private static void MenuHelpSetPrinter(object sender, EventArgs e)
		{
			gmdlMain.ShowSetPrinter(new InputForm());
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
		}

        private static void MenuHelpSetScale(object sender, EventArgs e)
		{
			gmdlMain.ShowSetScale(new InputForm());
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
		}
        
        /// <summary>
        /// Does nothing while file access is disabled. MenuBackup also reaches this method through
        /// BeginInvoke once its backups finish.
        /// </summary>
        private static void MenuHelpFtpLogFiles(object sender, EventArgs e)
		{
			if (GlobalInfo.CheckFileAccessDisabled())
			{
				return;
			}
			gmdlMain.FtpLogFiles();
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
        }
		
        private static void MenuHelpSystem(object sender, EventArgs e)
		{
			gmdlMain.ShowSystemInfo();
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
		}

        private static void MenuHelpScanTest(object sender, EventArgs e)
		{
			gmdlMain.ShowScanTest();
            if (gmdlMain.ReturnForm != null)
            {
                gmdlMain.ReturnForm.Show();
            }
		}

        private static void MenuHelpSwitchModule(object sender, EventArgs e)
		{
            // Tag holds the eProgram stored by AddOneModule; the unboxing cast throws for an item
            // built without it.
            gmdlMain.ShowModule((gclsInfo.eProgram)((System.Windows.Forms.MenuItem)sender).Tag);
		}
						
        private static void MenuServicesUpdates(object sender, EventArgs e)
		{
			SelbeNo.My.MyProject.Forms.gfrmUpdate.ShowDialog();
		}

        private static void MenuServicesCheck(object sender, EventArgs e)
		{
			gmdlMain.CheckWebServices();
		}

        private static void MenuServicesSetup(object sender, EventArgs e)
		{
			gmdlMain.SetupWebservices();
		}

        /// <summary>
        /// Shows an error and stops when the web-service setup check fails. After the settings
        /// update, gblProgram becomes eUnknown, so a later AddOneModule no longer skips the program
        /// that had been running.
        /// </summary>
        private static void MenuServicesSettings(object sender, EventArgs e)
		{
			if (!GlobalInfo.Info.CheckRFSetup())
			{
				Window.mBoxError("WebServices Not Setup!", GlobalInfo.gblSystemName);
				return;
			}
			gmdlSettings.UpdateSettings();
			GlobalInfo.gblProgram = gclsInfo.eProgram.eUnknown;
		}

        /// <summary>
        /// Same signature as MenuHelpFtpLogFiles, so an instance can be passed to
        /// Control.BeginInvoke together with sender and e.
        /// </summary>
        private delegate void DoMenuHelpFtpLogFiles(object s, EventArgs e);

        /// <summary>
        /// This method executes on a new thread to backup all databases locally on the mobile, from there it will submit the logs to FTP if enabled.
        /// </summary>
        /// <remarks>This method will try to call "sender.BeginInvoke" so that it is called on the main UI thread once the backup is complete, if that fails the logs are not submitted.</remarks>
        private static void MenuBackup(object sender, EventArgs e){
            if (GlobalInfo.CheckFileAccessDisabled()){
                return;
            }
            // The wait display is turned on here on the calling thread and turned off inside the
            // worker thread once every backup has finished.
            Window.Waiting(true); //BEGIN WAITING NOW
            DoMenuHelpFtpLogFiles callFtpFiles = new DoMenuHelpFtpLogFiles(MenuHelpFtpLogFiles);
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate(){
                gmdlMain.BackupDb(new gclsDatabase(gclsDatabase.eDatabases.eDBHistory));
                gmdlMain.BackupDb(new gclsDatabase(gclsDatabase.eDatabases.eDBInfo));
                // Every eProgram value is checked, and only those with a non-empty system database
                // name get a backup.
                foreach (gclsInfo.eProgram prg in System.Enum.GetValues(typeof(gclsInfo.eProgram))){
                    if (!(string.IsNullOrEmpty(gclsDatabase.SystemDbName(prg)))){
                        gmdlMain.BackupDb(new gclsDatabase( gclsDatabase.eDatabases.eDBSystem, prg));
                    }
                }
                Window.Waiting(false);//STOP WAITING
                //AFTER WAITING IS DISABLED SUBMIT THE FTP LOGS.
                try{
                    ((System.Windows.Forms.Form)((System.Windows.Forms.MenuItem)sender).Tag).BeginInvoke(callFtpFiles, sender, e);
                } catch {
                }
            })).Start();
        }

        /// <summary>
        /// Restores on a background thread. It first tries the newest zip in the backup folder and
        /// falls back to the loose *_Backup.xml files when no zip entry was restored.
        /// </summary>
        internal static void MenuRestore(object sender, EventArgs e){
            if (GlobalInfo.CheckFileAccessDisabled()){
                return;
            }
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate(){
                bool wasSuccessful = false;
                bool restoreWhereMade = false;
                //FIRST CHECK IF THERE ARE ZIP FILES AND USE THEM IF SO:
                try{
                // Sorts newest first. A file whose LastWriteTime year is 1601 or earlier is dated
                // by its CreationTime instead, because 1601 is the Windows file-time epoch and
                // such a date means no real write time was recorded.
                System.Collections.Generic.List<System.IO.FileInfo> filesList = new System.IO.DirectoryInfo(gmdlMain.Backup_Folder()).GetFiles("*.zip").OrderByDescending(f => ((f.LastWriteTime.Year <= 1601) ? f.CreationTime : f.LastWriteTime)).ToList();
                if (filesList.Count > 0){
                    using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.Open(filesList[0].FullName, System.IO.Compression.ZipArchiveMode.Read))
                    {
                        foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                        {
                            // Only entries whose name contains _Backup.xml are restored, in
                            // archive order, and the loop stops at the first one RestoreDb reports
                            // as failed.
                            if (entry.Name.Contains("_Backup.xml"))
                            {
                                GlobalInfo.gblMessage.ShowMessage("Restoring " + entry.Name);
                                System.Threading.Thread.Sleep(50);
                                //CHECK TO SEE IF IT WAS RESTORED:
                                restoreWhereMade = gmdlMain.RestoreDb(entry.Open());
                                // wasSuccessful becomes true after any successful entry, even if a
                                // later entry fails, so a partly restored zip skips the file
                                // fallback.
                                if ((!restoreWhereMade))
                                {
                                    break;
                                }
                                else
                                {
                                    wasSuccessful = true;
                                }
                            }
                        }
                        GlobalInfo.gblMessage.HideMessage();
                    }
                }
                } catch {
                    // Any error on the zip path only hides the message; the file fallback then
                    // runs only if no entry had been restored yet.
                    GlobalInfo.gblMessage.HideMessage();
                }
                if (!wasSuccessful){
                    try{
                        // Only file names are kept, and each is joined back to the backup folder
                        // when it is opened.
                        string[] Files = Directory.GetFiles(gmdlMain.Backup_Folder(), "*_Backup.xml", SearchOption.TopDirectoryOnly).Select(s => Path.GetFileName(s)).ToArray();
                        if (Files.Length == 0){
                            Window.mBoxError("Backup files not found at " + gmdlMain.Backup_Folder(), GlobalInfo.gblSystemName);
                        }
                        else{
                            // Files are restored in the order Directory.GetFiles returns them,
                            // stopping at the first failure; the completion box appears only when
                            // the last attempted restore succeeded.
                            foreach (string file in Files){
                                GlobalInfo.gblMessage.ShowMessage("Restoring " + file);
                                System.Threading.Thread.Sleep(50);
                                using (System.IO.FileStream stream = new System.IO.FileStream(System.IO.Path.Combine(gmdlMain.Backup_Folder(), file), System.IO.FileMode.Open, System.IO.FileAccess.Read)){
                                    restoreWhereMade = gmdlMain.RestoreDb(stream);
                                    if (!restoreWhereMade){
                                        break;
                                    }
                                }
                            }
                            GlobalInfo.gblMessage.HideMessage();
                            if (restoreWhereMade){
                                Window.mBox("Restore from files complete.", GlobalInfo.gblSystemName);
                            }
                        }
                    }
                    catch (System.Exception ex){
                        // Any exception on the file path, such as a missing backup folder, ends in
                        // an error box showing its message.
                        Window.mBoxError(ex.Message);
                    }
                }
                else if (restoreWhereMade){
                    Window.mBox("Restore from zip file complete.", GlobalInfo.gblSystemName);
                }
           })).Start();
        }
		

        /// <summary>
        /// Clears the three saved codes for form layout, grid columns and column sort; it runs as
        /// the confirmation callback of Reset Screens.
        /// </summary>
        private static void MenuServicesResetScreens()
		{
			GlobalInfo.Info.ClearCode("FormSave");
			GlobalInfo.Info.ClearCode("TableColumns");
			GlobalInfo.Info.ClearCode("TableColumnsSort");
		}
		

        private static void MenuViewCodes(object sender, EventArgs e)
		{
			gmdlMain.ShowCodes();
		}
		
        private static void MenuViewStockCodes(object sender, EventArgs e)
		{
			gmdlMain.ShowStocks();
		}
		
        private static void MenuViewWarehouses(object sender, EventArgs e)
		{
			gmdlMain.ShowWarehouses();
		}
		
        private static void MenuViewBins(object sender, EventArgs e)
		{
			gmdlMain.ShowBins();
		}
		
        private static void MenuViewLists(object sender, EventArgs e)
		{
			gmdlMain.ShowLists();
		}
			
        /// <summary>
        /// Replaces any context menu on the form with a new one holding a single scan-entry item
        /// wired to Scanning.ScanEntry.
        /// </summary>
        public static void AddContextMenu(System.Windows.Forms.Form frm){
            System.Windows.Forms.ContextMenu cm = new System.Windows.Forms.ContextMenu();
			frm.ContextMenu = cm;
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
			cm.MenuItems.Add(Item);
			Item.Click += new EventHandler(Scanning.ScanEntry);
		}
        /// <summary>
        /// Same as the form overload, but works for any control.
        /// </summary>
        public static void AddContextMenu(System.Windows.Forms.Control frm)
        {
            frm.ContextMenu = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
            frm.ContextMenu.MenuItems.Add(Item);
            Item.Click += new EventHandler(Scanning.ScanEntry);
        }
        private static void SetContextMenu(System.Windows.Forms.ContextMenu cm){
            System.Windows.Forms.ContextMenu aContMenu = new System.Windows.Forms.ContextMenu();
            cm = aContMenu;
            System.Windows.Forms.MenuItem Item = null;
            Item = new System.Windows.Forms.MenuItem();
            Item.Text = GlobalInfo.Translation.Translate(R.gcScanEntry);
            aContMenu.MenuItems.Add(Item);
            Item.Click += new EventHandler(Scanning.ScanEntry);
        }

        /// <summary>
        /// Returns a MyMenuItem with only its query type set; it has no text or click handler, so
        /// the caller has to supply both.
        /// </summary>
        public static gmdlMenus.MyMenuItem NewMyMenuItem(gfrmQuery.eQueryType QueryType)
        {
            gmdlMenus.MyMenuItem Item = new gmdlMenus.MyMenuItem();
            Item.Query = QueryType;
            return Item;
        }
        /// <summary>
        /// MenuItem that carries a query type for MenuQuery, plus its untranslated label in MyTag.
        /// </summary>
        public class MyMenuItem : System.Windows.Forms.MenuItem
        {
            private string lclTag;

            public gfrmQuery.eQueryType Query;
            public string MyTag {
                get {
                    return this.lclTag;
                }
                // Setting MyTag stores the raw text and sets the visible Text to its translation
                // in one step.
                set {
                    this.lclTag = value;
                    this.Text = GlobalInfo.Translation.Translate(value);
                }
            }
        }
	}
}
