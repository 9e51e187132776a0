/*
 * Runs the application's top-level loop from a form with no icon and no taskbar entry. On its
 * first load it initializes the system and then hooks activation. Activation posts ChangeProgram
 * to the message queue. ChangeProgram calls ProgramRunning again and again. Each pass asks for an
 * employee if required, shows pending notifications, shows the program chooser when
 * ExitToProgramForm is set, reloads settings and databases when the chosen program changes, and
 * opens that program's form as a modal dialog. The loop repeats while gmdlMain.ExitToProgramForm
 * stays true, then exits the system and closes the form; the Loaded, IsActive and LoopRunning
 * flags keep each stage from running twice.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using SelbeNo.My;

namespace SelbeNo
{
	/// <summary>
	/// Main program run loop
	/// </summary>
	internal class clsFrmRunLoop : DirectForm
	{
		// ===========================================================================================================
		// Main loop has started
		private bool LoopRunning;

		// Form is active
		private bool IsActive;

		// Asked employee
		private bool AskedEmployee;

		// Form has loaded
		private bool Loaded;

		/// <summary>
		/// Create default instance of this form
		/// </summary>
		public clsFrmRunLoop() : base(gclsInfo.eProgram.eUnknown)
		{
			// Activated is not hooked here; frmRunLoop_Load adds it only after InitializeSystem
			// succeeds, so a failed start never reaches the program loop.
			this.Load += new EventHandler(this.frmRunLoop_Load);
			this.Deactivate += new EventHandler(this.frmRunLoop_Deactivate);
			// During the loop ChangeProgram hides this form, and the program forms appear as modal
			// dialogs over it.
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			Start("mRunLoop", GlobalInfo.gblSystemName);

		}

		/// <summary>
		/// Form is loaded
		/// </summary>
		private void frmRunLoop_Load(object sender, EventArgs e)
		{
			// Guard so that a repeated Load event does not run initialization again or add a
			// second Activated handler.
			if (Loaded)
				return;

			Loaded = true;

			// The shared form setup and the images are applied before system initialization runs.
			Window.GlobalFormSetup(this);
			gmdlMain.LoadImages();

			// When initialization fails, the system is exited and the method returns before
			// Activated is hooked, so ChangeProgram is never posted.
			if (!gmdlMain.InitializeSystem())
			{
				gmdlMain.ExitSystem();
				return;
			}

			// The same setup call runs a second time, reached only once InitializeSystem has
			// returned true.
			Window.GlobalFormSetup(this);

			// Hooking Activated here rather than in the constructor means activation can start the
			// loop only after a successful initialization.
			this.Activated += new EventHandler(this.frmRunLoop_Activated);
			// Runs the activation logic at once instead of waiting for the event; once IsActive,
			// and later LoopRunning, are set, the real Activated event returns early rather than
			// posting a second ChangeProgram.
			frmRunLoop_Activated(sender, e);
		}

		/// <summary>
		/// Form is activated
		/// </summary>
		private void frmRunLoop_Activated(object sender, EventArgs e)
		{
			// 2021-10-01 - Fix issues with other mySolom forms.
			if (LoopRunning || IsActive)
				return;

			// =======================================================================================================
			// This form will stay in the operation loop
			IsActive = true;

            // Hide the splash screen.
            if (MyProject.Forms.Splash.Visible)
                MyProject.Forms.Splash.Hide();

            // Show this form.
            this.Visible = true;

			// BeginInvoke queues ChangeProgram on this form's message loop and returns at once, so
			// the Load or Activated handler finishes before the blocking chain of modal dialogs
			// begins.
			CallChangeProgram Callback = ChangeProgram;
			this.BeginInvoke(Callback);
		}

        /// <summary>
        /// Perform post
        /// </summary>
        public override bool PerformPost()
		{
			// The loop form has nothing to post and always reports that no post was made.
			return false;
		}

        /// <summary>	
        /// Event delegate for calling object in BeginInvoke
        /// </summary>
        private delegate void CallChangeProgram();

		/// <summary>
		/// Form loses focus
		/// </summary>
		private void frmRunLoop_Deactivate(object sender, EventArgs e)
		{
			// Clearing IsActive lets a later activation pass the first guard in
			// frmRunLoop_Activated; LoopRunning still stops a second loop once one has started.
			IsActive = false;
		}

		/// <summary>
		/// Main launch operation loop
		/// </summary>
		private void ChangeProgram()
		{
            // If ChangeProgram gets queued twice, for example by a deactivation and reactivation
            // before the first queued call ran, the second call returns here, so only one loop
            // runs.
            if (LoopRunning)
            {
                return;
            }

            // Set before the loop and never cleared, so neither Activated nor a later queued call
            // can start the loop again.
            LoopRunning = true;

            // =======================================================================================================
            // Keep opening new programs while the last one being opened indicates a new one should start.
            this.Visible = false;
			// Each run starts from the configured start menu; the Cancel handling in
			// ProgramRunning compares against this same StartMenu to decide when to end.
			GlobalInfo.gblMenuNumber = GlobalInfo.Info.StartMenu;

            // All the work happens in the condition: each ProgramRunning call shows one round of
            // dialogs and returns whether another round is wanted, so the empty body runs at least
            // once and repeats until it returns false.
            do
            {
            } while (ProgramRunning());

            // When it comes back to no new programs, it means the user is finished with all of the commands, so exit.
            gmdlMain.ExitSystem();

            // Close this form.
            Close();
		}

        /// <summary>
        /// Reset all forms
        /// </summary>
        internal void Reset()
		{
            // Close each form except this one and the program form.
            int Count = MyProject.MyForms.Forms.Count;
            // Walks from the last index down, so if closing a form removes it from the collection,
            // the indices not yet visited still point at the same forms.
            for (int i = Count - 1; i >= 0; i--)
            {
                Form F = (Form)MyProject.MyForms.Forms[i];
                // An exception from closing one form is swallowed so that the remaining forms are
                // still closed.
                try
                {
                    // The loop form and the program chooser are skipped here; the chooser is
                    // closed separately after every other form, and the loop form stays open.
                    if (F != MyProject.Forms.frmRunLoop && F != MyProject.Forms.gfrmProgram)
                    {
                        F.Close();
                    }
                }
                catch
                {
                }
            }

            MyProject.Forms.gfrmProgram.Close();
        }

		/// <summary>
		/// Program is running main loop
		/// </summary>
		private bool ProgramRunning()
		{
			// Checked first on every pass, so an exit requested during the previous program ends
			// the loop before any further dialog appears.
			if (gmdlMain.Exiting)
				return false;

			// =======================================================================================================
			// Default return value
			DialogResult Ret = DialogResult.None;

			// =======================================================================================================
			// Check for required employee
			if (GlobalInfo.Info.EmployeeCheck != gclsInfo.eEmployeeCheck.eNone && AskedEmployee == false)
			{
				// Cancelling the employee dialog ends the loop, and ChangeProgram then exits the
				// system.
				if (MyProject.Forms.frmEmployee.ShowDialog() == DialogResult.Cancel)
					return false;

				// The flag keeps the employee dialog from showing on later passes until a Retry
				// from the chooser clears it.
				AskedEmployee = true;
				GlobalInfo.gblReloadButtons = true;
			}

			// =======================================================================================================
			// Show any notifications
			ShowNotifications();

			// =======================================================================================================
			// On change from program always go back to program chooser - except when exited from a program back to program form
			if (gmdlMain.ExitToProgramForm)
			{
				// ===================================================================================================
				// Hide our form so only the program form is visible
				if (MyProject.Forms.gfrmProgram.Visible)
					MyProject.Forms.gfrmProgram.Hide();

				// ===================================================================================================
				// Get current menu from user
				Ret = MyProject.Forms.gfrmProgram.ShowDialog();

                // ===================================================================================================
                // Check user action in choosing menu button
                switch (Ret)
                {
                    // ===================================================================================================
                    // User either clicked previous menu or went out of the program - so show the bar menu.
                    case DialogResult.Cancel:

                        // ===============================================================================================
                        // Are we on main menu?
                        if (GlobalInfo.gblMenuNumber > 0 && GlobalInfo.gblMenuNumber != GlobalInfo.Info.StartMenu)
                        {
                            // ===============================================================================================
                            // No - Set previous menu and retry showing it
                            GlobalInfo.gblMenuNumber = GlobalInfo.gblPreviousMenu;
                            // Example: with StartMenu 1, gblMenuNumber 4 and gblPreviousMenu 1, a
                            // Cancel sets the menu to 1 and the previous menu to 0; a further
                            // Cancel on menu 1 fails the test above and ends the loop.
                            GlobalInfo.gblPreviousMenu = 0;
                            GlobalInfo.gblReloadButtons = true;
                            // No case in the dispatch switch matches eUnknown, so this pass opens
                            // no program and returns true, and the next pass shows the chooser at
                            // the earlier menu.
                            GlobalInfo.gblProgram = gclsInfo.eProgram.eUnknown;
                            
                            break;
                        }
                        else
                        {
                            // ===============================================================================================
                            // No previous menu - exit loop
                            return false;
                        }
                    // Retry returns to employee login: clearing AskedEmployee makes the next pass
                    // show the employee dialog again whenever EmployeeCheck is not eNone.
                    case DialogResult.Retry:
                        // ===================================================================================================
                        // Option to return to employee login.
                        GlobalInfo.gblProgram = gclsInfo.eProgram.eUnknown;
                        AskedEmployee = false;
                        break;
                    // Abort ends the loop at once; any other result, such as OK, falls through to
                    // open the chosen program.
                    case DialogResult.Abort:
                        return false; // -----> ended
                }

                // An exit may have been requested while the chooser was open, so Exiting is
                // checked again before anything is opened.
                if (gmdlMain.Exiting)
                    return false;
            }

            // Settings and databases are reloaded only when the chosen program differs from the
            // one last loaded; choosing the same program again skips Read and OpenDatabases.
            if (GlobalInfo.gblProgram != GlobalInfo.Info.Program)
            {
                GlobalInfo.Info.Program = GlobalInfo.gblProgram;
                GlobalInfo.Info.Read();

                // If the databases fail to open, the program is not shown: the loop goes back to
                // the program chooser, which opens them again, or ends when there is none.
                if (!GlobalInfo.OpenDatabases())
                {
                    // Resetting Info.Program to eUnknown makes the next pass see a difference
                    // again for any chosen program other than eUnknown, so Read and OpenDatabases
                    // are retried rather than skipped.
                    GlobalInfo.Info.Program = gclsInfo.eProgram.eUnknown;
                    return gmdlMain.ExitToProgramForm;
                }
            }

			// =======================================================================================================
			// Set up form depending on program type
			GlobalInfo.gblFormStart = true;
			// gfrmMain is cleared before every dispatch; twelve program types below show this same
			// form: the ten grouped cases plus eBulkJobIssues and eVerify.
			MyProject.Forms.gfrmMain = null;

            // =======================================================================================================
            // Show the program as a dialog
            switch (GlobalInfo.gblProgram)
            {
                // Each case shows one program's form modally and keeps its result in Ret; a
                // program with no case, such as eUnknown, opens nothing and leaves Ret as the
                // chooser's result, or None when the chooser was not shown.
                case gclsInfo.eProgram.eAdjustments:
                    {
                        Ret = MyProject.Forms.frmAdjustments.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eExpenses:
                    {
                        Ret = MyProject.Forms.frmExpenses.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.ePhysicals:
                    {
                        Ret = MyProject.Forms.frmPhysicals.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eReceipts:
                    {
                        Ret = MyProject.Forms.frmReceipts.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eBackFlushing:
                    {
                        Ret = MyProject.Forms.frmBackFlush.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eBinTransfers:
                    {
                        Ret = MyProject.Forms.frmBinTransfer.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eJobAllocations:
                    {
                        Ret = MyProject.Forms.frmJobAllocations.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eJobIssues:
                    {
                        Ret = MyProject.Forms.frmJobIssues.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eJobReservations:
                    {
                        Ret = MyProject.Forms.frmJobReservations.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eKitIssues:
                    {
                        Ret = MyProject.Forms.clsFrmKitIssues.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eJobReceipts:
                    {
                        Ret = MyProject.Forms.clsFrmJobReceipts.ShowDialog();
                        break;
                    }

                // These ten program types share the one gfrmMain dialog, so they differ only in
                // the program value set before it opens.
                case gclsInfo.eProgram.eReceiving:
                case gclsInfo.eProgram.eReplenishment:
                case gclsInfo.eProgram.eShipping:
                case gclsInfo.eProgram.eWavePicking:
                case gclsInfo.eProgram.eStagedBinTransfers:
                case gclsInfo.eProgram.eStockTake:
                case gclsInfo.eProgram.eCycleCounting:
                case gclsInfo.eProgram.eVMI:
                case gclsInfo.eProgram.eLCTVerification:
                case gclsInfo.eProgram.ePickToLP:
                    {
                        Ret = MyProject.Forms.gfrmMain.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eShipLoading:
                    {
                        Ret = MyProject.Forms.FrmShipmentLoading.ShowDialog();
                        break;
                    }
                case gclsInfo.eProgram.eShipRelease:
                    {
                        Ret = MyProject.Forms.FrmShipmentRelease.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eWhseTransfers:
                    {
                        Ret = MyProject.Forms.frmWarehouse.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eSolomonLTM:
                    {
                        Ret = MyProject.Forms.ltmMenu.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eDirectReceiving:
                    {
                        Ret = MyProject.Forms.frmDirectReceiving.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eInspectionReceiptPO:
                    {
                        Ret = MyProject.Forms.frmInspectionReceiptPO.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eInspectionReceiptWIP:
                    {
                        Ret = MyProject.Forms.frmInspectionReceiptWIP.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eDirectRequisitions:
                    {
                        Ret = MyProject.Forms.frmDirectRequisitions.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eDirectStockTake:
                    {
                        Ret = MyProject.Forms.frmDirectStockTake.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eDirectCycleCounting:
                    {
                        Ret = MyProject.Forms.frmDirectCycleCounting.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eStockCodeChange:
                    {
                        Ret = MyProject.Forms.frmStockChange.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eGITTransferIn:
                    {
                        Ret = MyProject.Forms.frmGITIn.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLabels:
                    {
                        Ret = MyProject.Forms.frmLabels.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eDocuments:
                    {
                        Ret = MyProject.Forms.frmDocuments.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eBulkJobIssues:
                    {
                        Ret = MyProject.Forms.gfrmMain.ShowDialog();
                        break;
                    }

                // eMenu opens no dialog, so Ret keeps the chooser's result, or None when the
                // chooser was not shown.
                case gclsInfo.eProgram.eMenu:
                    {
                        // ===================================================================================================
                        // With eMenu we just call the action behind the menu button
                        if (GlobalInfo.gblMenuAction != null)
                        {
                            // The menu action receives a new, empty object as its argument.
                            GlobalInfo.gblMenuAction.Invoke(new object());
                        }

                        // Cleared after the call so that the same action does not run again on a
                        // later pass.
                        GlobalInfo.gblMenuAction = null;
                        GlobalInfo.gblReloadButtons = true;
                        break;
                    }

                case gclsInfo.eProgram.eLPFinishing:
                    {
                        Ret = MyProject.Forms.clsfrmLPFinishing.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPLabels:
                    {
                        Ret = MyProject.Forms.clsFrmLPLabel.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPAcceptance:
                    {
                        Ret = MyProject.Forms.clsFrmLPAcceptance.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPJobReceipt:
                    {
                        Ret = MyProject.Forms.clsFrmLPJobReceipt.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPBinTransfers:
                    {
                        Ret = MyProject.Forms.clsFrmLPBinTransfers.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPJobReceiptByLP:
                    {
                        Ret = MyProject.Forms.clsFrmLPJobReceiptByLP.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPReceiptFromInspection:
                    {
                        Ret = MyProject.Forms.clsFrmLPReceiptFromInspection.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPPOReceiptByLP:
                    {
                        Ret = MyProject.Forms.clsFrmLPPOReceiptByLP.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPJobIssues:
                    {
                        Ret = MyProject.Forms.clsFrmLPJobIssues.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPJobIssuesNegative:
                    {
                        Ret = MyProject.Forms.clsFrmLPJobIssuesNegative.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPWhseTransfers:
                    {
                        Ret = MyProject.Forms.clsFrmLPWhseTransfers.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPAdjustments:
                    {
                        Ret = MyProject.Forms.clsFrmLPAdjustments.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPVerify:
                    {
                        Ret = MyProject.Forms.clsFrmLPVerify.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPSplit:
                    {
                        Ret = MyProject.Forms.clsFrmLPSplit.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPInterCompany:
                    {
                        Ret = MyProject.Forms.clsFrmLPInterCompany.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eVerify:
                    {
                        Ret = MyProject.Forms.gfrmMain.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPBuild:
                    {
                        Ret = MyProject.Forms.clsFrmLPAdd.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPAddPlate:
                    {
                        Ret = MyProject.Forms.clsFrmLPAddPlate.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPHoldOn:
                    {
                        Ret = MyProject.Forms.clsFrmLPHoldOn.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPHoldOff:
                    {
                        Ret = MyProject.Forms.clsFrmLPHoldOff.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPAddStock:
                    {
                        Ret = MyProject.Forms.clsFrmLPAddStock.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPCheck:
                    {
                        Ret = MyProject.Forms.clsFrmLPCheck.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPDelPlate:
                    {
                        Ret = MyProject.Forms.clsFrmLPDelPlate.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPDelStock:
                    {
                        Ret = MyProject.Forms.clsFrmLPDelStock.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPStockTransfer:
                    {
                        Ret = MyProject.Forms.clsFrmLPStockTransfer.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPUpdatePlate:
                    {
                        Ret = MyProject.Forms.clsFrmLPUpdate.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPBuildKit:
                    {
                        Ret = MyProject.Forms.clsFrmLPBuildKit.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPStockTake:
                    {
                        Ret = MyProject.Forms.clsFrmLPStockTake.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPMerge:
                    {
                        Ret = MyProject.Forms.clsFrmLPMerge.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eSOTransfers:
                    {
                        Ret = MyProject.Forms.clsFrmSOTransfers.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eSOAllocations:
                    {
                        Ret = MyProject.Forms.clsFrmSOAllocations.ShowDialog();
                        break;
                    }

                case gclsInfo.eProgram.eLPStatusChange:
                    {
                        Ret = MyProject.Forms.clsFrmLPStatusChange.ShowDialog();
                        break;
                    }
            }

            // On ignore set flag that will cause program form to be started
            if (Ret == DialogResult.Ignore)
            {
                // A program dialog that closes with Ignore sets ExitToProgramForm, so the loop
                // continues and the next pass shows the program chooser before anything else.
                gmdlMain.ExitToProgramForm = true;
            }

			// Keep running while the program form is to be shown again
			return gmdlMain.ExitToProgramForm;
		}

		/// <summary>
		/// Show any notifications
		/// </summary>
		public void ShowNotifications()
		{
			// Each pending note appears in its own modal box, one after another, and the list is
			// cleared afterwards, so each note is shown only once.
			foreach (string Note in GlobalInfo.Info.Notes())
				Window.mBox(Note, "Notification");
			GlobalInfo.Info.ClearNotes();
		}

		public void TEST()
		{
            Process P = new Process();
			P.StartInfo.FileName = "\\Program Files\\SmartDeviceProject1\\SmartDeviceProject1.exe";

			P.Start();
			P.WaitForExit();
		}
    }
}
