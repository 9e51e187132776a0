/*
 * Keeps one lazily built instance of each Windows Forms window per thread, and records every
 * window it builds in one static list. MyProject.Forms gives each thread its own MyForms object.
 * Each typed property on that object calls GetForm, which builds the form on first read or after
 * it was disposed, blocks re-entrant creation and appends the new form to the static Forms list.
 * Assigning null to a property goes through SetForm, which disposes the form and removes it from
 * the list. ClearAllForms walks that list backward and disposes forms whose ToString text contains
 * none of three kept names.
 */
using System.Diagnostics;
using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;


namespace SelbeNo.My
{
    /// <summary>
    /// Holds the per-thread MyForms cache. Reading MyProject.Forms.gfrmMain, for example, first
    /// goes through the Forms property below to get this thread's MyForms, then through the
    /// gfrmMain getter, which builds the window if needed.
    /// </summary>
    internal sealed class MyProject
    {

        /// <summary>
        /// ThreadStatic gives every thread its own copy of this field, starting as null on each
        /// thread. A form cached on one thread is therefore not handed out through this path on
        /// another thread, although all threads add to the single static MyForms.Forms list.
        /// </summary>
        [ThreadStatic()]
        private static MyForms forms;

        /// <summary>
        /// Returns the calling thread's MyForms and creates it on that thread's first read. Later
        /// reads on the same thread return the same object, so the cached forms in its instance
        /// fields last as long as the thread does.
        /// </summary>
        public static MyForms Forms
        {
            get
            {
                // Null on each thread's first read, because a ThreadStatic field holds its default
                // value on every new thread.
                if (forms == null)
                    forms = new MyForms();
                return forms;
            }
        }

        /// <summary>
        /// Has one property per form type. Each property is backed by a field holding the cached
        /// form and a bool that is true only while GetForm is constructing that form. Every getter
        /// calls GetForm and every setter calls SetForm, so the caching and disposal rules live in
        /// those two methods.
        /// </summary>
        internal sealed class MyForms
        {

            /// <summary>
            /// This field is static but not ThreadStatic, so it lists forms built on every thread,
            /// in the order GetForm created them. ArrayList stores entries as object, which is why
            /// ClearAllForms casts them to Form. Within this class an entry leaves the list only
            /// through SetForm. A form disposed some other way stays listed, and its getter then
            /// builds and appends a replacement.
            /// </summary>
            public static ArrayList Forms = new ArrayList();

            /// <summary>
            /// Every property below follows this shape. A read returns the cached gfrmOptional, or
            /// constructs a new one when the field is null or the form is disposed. A write accepts
            /// only null, which disposes and forgets the form, or the instance already held, which
            /// changes nothing.
            /// </summary>
            public gfrmOptional gfrmOptional
            {
                 // DebuggerStepThrough changes only how the debugger steps through this accessor.
                 // At run time it behaves like the unmarked getters of gfrmProgram, gfrmSendLogs
                 // and Splash.
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmOptional>(ref gfrmOptional_instance, ref gfrmOptional_isCreating); }
                 // Assigning a newly constructed gfrmOptional throws ArgumentException, because
                 // SetForm sees a non-null value that differs from the cached reference. This
                 // happens even when the cached field is still null.
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmOptional_instance, value); }
            }
            /// <summary>
            /// Null until the first read. SetForm is the only code here that puts it back to null,
            /// so after other disposal this field can keep a disposed form until the next read
            /// replaces it.
            /// </summary>
            private gfrmOptional gfrmOptional_instance;
            /// <summary>
            /// True only inside GetForm while the gfrmOptional constructor runs. If that
            /// constructor reads this property again, GetForm sees true and throws
            /// InvalidOperationException instead of recursing.
            /// </summary>
            private bool gfrmOptional_isCreating;

            /// <summary>
            /// The property has the same name as its type. Inside this class, clsFrmLPAcceptance as
            /// a member name means the property, while inside GetForm&lt;clsFrmLPAcceptance&gt; it
            /// names the type; C# allows a member to share its type's name in this way.
            /// </summary>
            public clsFrmLPAcceptance clsFrmLPAcceptance
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPAcceptance>(ref clsFrmLPAcceptance_instance, ref clsFrmLPAcceptance_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPAcceptance_instance, value); }
            }
            private clsFrmLPAcceptance clsFrmLPAcceptance_instance;
            private bool clsFrmLPAcceptance_isCreating;

            /// <summary>
            /// Exposed as frmLots although the type is clsFrmLots. The backing field and flag
            /// follow the property name, not the type name.
            /// </summary>
            public clsFrmLots frmLots
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLots>(ref frmLots_instance, ref frmLots_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmLots_instance, value); }
            }
            private clsFrmLots frmLots_instance;
            private bool frmLots_isCreating;

            /// <summary>
            /// Traced on a thread that has not read anything yet: MyProject.Forms builds a MyForms;
            /// gfrmCodes_instance is null, so GetForm sets the flag, constructs a gfrmCodes,
            /// appends it to Forms, clears the flag and returns it. A second read finds the field
            /// set and not disposed, and returns the same object.
            /// </summary>
            public gfrmCodes gfrmCodes
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmCodes>(ref gfrmCodes_instance, ref gfrmCodes_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmCodes_instance, value); }
            }
            private gfrmCodes gfrmCodes_instance;
            private bool gfrmCodes_isCreating;

            /// <summary>
            /// Windows Forms disposes a modeless form when it is closed with Close, so the next
            /// read after that returns a freshly built gfrmSettings. A form shown with ShowDialog
            /// is only hidden when it closes, so the same instance comes back with its earlier
            /// state.
            /// </summary>
            public gfrmSettings gfrmSettings
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmSettings>(ref gfrmSettings_instance, ref gfrmSettings_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmSettings_instance, value); }
            }
            private gfrmSettings gfrmSettings_instance;
            private bool gfrmSettings_isCreating;

            /// <summary>
            /// GetForm's new() constraint requires clsFrmDirectStockTake to be a Form with a public
            /// parameterless constructor. If that constructor is removed, this line no longer
            /// compiles.
            /// </summary>
            public clsFrmDirectStockTake frmDirectStockTake
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmDirectStockTake>(ref frmDirectStockTake_instance, ref frmDirectStockTake_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmDirectStockTake_instance, value); }
            }
            private clsFrmDirectStockTake frmDirectStockTake_instance;
            private bool frmDirectStockTake_isCreating;

            /// <summary>
            /// Each form type has its own pair of fields, so frmDirectCycleCounting and
            /// frmDirectStockTake are cached independently. Disposing one leaves the other in
            /// place.
            /// </summary>
            public clsFrmDirectCycleCounting frmDirectCycleCounting
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmDirectCycleCounting>(ref frmDirectCycleCounting_instance, ref frmDirectCycleCounting_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmDirectCycleCounting_instance, value); }
            }
            private clsFrmDirectCycleCounting frmDirectCycleCounting_instance;
            private bool frmDirectCycleCounting_isCreating;

            /// <summary>
            /// Setting clsFrmLPUpdate to null before it was ever read does nothing. SetForm
            /// compares null with null, finds them equal and returns without calling Dispose or
            /// touching Forms.
            /// </summary>
            public clsFrmLPUpdate clsFrmLPUpdate
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPUpdate>(ref clsFrmLPUpdate_instance, ref clsFrmLPUpdate_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPUpdate_instance, value); }
            }
            private clsFrmLPUpdate clsFrmLPUpdate_instance;
            private bool clsFrmLPUpdate_isCreating;

            /// <summary>
            /// This property has no DebuggerStepThrough, so the debugger can stop in these
            /// accessors. A gfrmProgram is one of the windows ClearAllForms keeps, because that
            /// method looks for the text gfrmProgram in the form's ToString.
            /// </summary>
            public gfrmProgram gfrmProgram
            {
                get { return GetForm<gfrmProgram>(ref gfrmProgram_instance, ref gfrmProgram_isCreating); }
                set { SetForm(ref gfrmProgram_instance, value); }
            }
            private gfrmProgram gfrmProgram_instance;
            private bool gfrmProgram_isCreating;

            /// <summary>
            /// ClearAllForms passes over a clsFrmEmployee because its ToString contains
            /// clsFrmEmployee. The way to dispose it here is to set this property to null.
            /// </summary>
            public clsFrmEmployee frmEmployee
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmEmployee>(ref frmEmployee_instance, ref frmEmployee_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmEmployee_instance, value); }
            }
            private clsFrmEmployee frmEmployee_instance;
            private bool frmEmployee_isCreating;

            /// <summary>
            /// Each thread's MyForms has its own copy of this field. Two threads reading
            /// clsFrmLPWhseTransfers therefore get two different forms, and both are appended to
            /// the shared Forms list.
            /// </summary>
            public clsFrmLPWhseTransfers clsFrmLPWhseTransfers
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPWhseTransfers>(ref clsFrmLPWhseTransfers_instance, ref clsFrmLPWhseTransfers_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPWhseTransfers_instance, value); }
            }
            private clsFrmLPWhseTransfers clsFrmLPWhseTransfers_instance;
            private bool clsFrmLPWhseTransfers_isCreating;

            /// <summary>
            /// This is a different type from clsFrmAdjustment, which is exposed as frmAdjustments.
            /// The two have separate caches.
            /// </summary>
            public clsFrmLPAdjustments clsFrmLPAdjustments
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPAdjustments>(ref clsFrmLPAdjustments_instance, ref clsFrmLPAdjustments_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPAdjustments_instance, value); }
            }
            private clsFrmLPAdjustments clsFrmLPAdjustments_instance;
            private bool clsFrmLPAdjustments_isCreating;

            /// <summary>
            /// If the clsFrmLPVerify constructor throws, nothing is stored in the field or added to
            /// Forms, and the finally block clears the flag. A later read therefore tries
            /// construction again instead of failing with the recursion error.
            /// </summary>
            public clsFrmLPVerify clsFrmLPVerify
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPVerify>(ref clsFrmLPVerify_instance, ref clsFrmLPVerify_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPVerify_instance, value); }
            }
            private clsFrmLPVerify clsFrmLPVerify_instance;
            private bool clsFrmLPVerify_isCreating;

            /// <summary>
            /// Writing back the value just read, as in clsFrmLPSplit = clsFrmLPSplit, does nothing,
            /// because SetForm finds the value equal to the cached reference.
            /// </summary>
            public clsFrmLPSplit clsFrmLPSplit
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPSplit>(ref clsFrmLPSplit_instance, ref clsFrmLPSplit_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPSplit_instance, value); }
            }
            private clsFrmLPSplit clsFrmLPSplit_instance;
            private bool clsFrmLPSplit_isCreating;

            /// <summary>
            /// After this property is set to null, the next read builds a new form and appends it
            /// at the end of Forms. The new form takes a later position than the one it replaces,
            /// and ClearAllForms visits forms by that position.
            /// </summary>
            public clsFrmLPInterCompany clsFrmLPInterCompany
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPInterCompany>(ref clsFrmLPInterCompany_instance, ref clsFrmLPInterCompany_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPInterCompany_instance, value); }
            }
            private clsFrmLPInterCompany clsFrmLPInterCompany_instance;
            private bool clsFrmLPInterCompany_isCreating;

            public clsFrmLPStockTake clsFrmLPStockTake
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPStockTake>(ref clsFrmLPStockTake_instance, ref clsFrmLPStockTake_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPStockTake_instance, value); }
            }
            private clsFrmLPStockTake clsFrmLPStockTake_instance;
            private bool clsFrmLPStockTake_isCreating;

            /// <summary>
            /// A disposed Form still answers IsDisposed. That lets GetForm detect a disposed
            /// clsFrmSOAllocations held in this field and replace it, instead of returning a window
            /// that can no longer be shown.
            /// </summary>
            public clsFrmSOAllocations clsFrmSOAllocations
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmSOAllocations>(ref clsFrmSOAllocations_instance, ref clsFrmSOAllocations_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmSOAllocations_instance, value); }
            }
            private clsFrmSOAllocations clsFrmSOAllocations_instance;
            private bool clsFrmSOAllocations_isCreating;

            /// <summary>
            /// Exposed as frmGITIn while the type is clsFrmGITIn. Any code that constructs
            /// clsFrmGITIn with new, outside this getter, gets an instance that is not in Forms and
            /// not cached here.
            /// </summary>
            public clsFrmGITIn frmGITIn
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmGITIn>(ref frmGITIn_instance, ref frmGITIn_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmGITIn_instance, value); }
            }
            private clsFrmGITIn frmGITIn_instance;
            private bool frmGITIn_isCreating;

            public clsFrmSOTransfers clsFrmSOTransfers
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmSOTransfers>(ref clsFrmSOTransfers_instance, ref clsFrmSOTransfers_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmSOTransfers_instance, value); }
            }
            private clsFrmSOTransfers clsFrmSOTransfers_instance;
            private bool clsFrmSOTransfers_isCreating;

            public gfrmCreate gfrmCreate
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmCreate>(ref gfrmCreate_instance, ref gfrmCreate_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmCreate_instance, value); }
            }
            private gfrmCreate gfrmCreate_instance;
            private bool gfrmCreate_isCreating;

            /// <summary>
            /// ClearAllForms keeps a clsFrmRunLoop, because a Form's ToString begins with its full
            /// type name and so contains clsFrmRunLoop.
            /// </summary>
            public clsFrmRunLoop frmRunLoop
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmRunLoop>(ref frmRunLoop_instance, ref frmRunLoop_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmRunLoop_instance, value); }
            }
            private clsFrmRunLoop frmRunLoop_instance;
            private bool frmRunLoop_isCreating;

            public gfrmQuery gfrmQuery
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmQuery>(ref gfrmQuery_instance, ref gfrmQuery_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmQuery_instance, value); }
            }
            private gfrmQuery gfrmQuery_instance;
            private bool gfrmQuery_isCreating;

            public gfrmDetails gfrmDetails
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmDetails>(ref gfrmDetails_instance, ref gfrmDetails_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmDetails_instance, value); }
            }
            private gfrmDetails gfrmDetails_instance;
            private bool gfrmDetails_isCreating;

            public clsFrmWarehouse frmWarehouse
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmWarehouse>(ref frmWarehouse_instance, ref frmWarehouse_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmWarehouse_instance, value); }
            }
            private clsFrmWarehouse frmWarehouse_instance;
            private bool frmWarehouse_isCreating;

            public clsFrmLabels frmLabels
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLabels>(ref frmLabels_instance, ref frmLabels_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmLabels_instance, value); }
            }
            private clsFrmLabels frmLabels_instance;
            private bool frmLabels_isCreating;

            public clsFrmDocuments frmDocuments
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmDocuments>(ref frmDocuments_instance, ref frmDocuments_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmDocuments_instance, value); }
            }
            private clsFrmDocuments frmDocuments_instance;
            private bool frmDocuments_isCreating;

            /// <summary>
            /// No DebuggerStepThrough on these accessors. Apart from that, the caching is the same
            /// as on the marked properties.
            /// </summary>
            public gfrmSendLogs gfrmSendLogs
            {
                get { return GetForm<gfrmSendLogs>(ref gfrmSendLogs_instance, ref gfrmSendLogs_isCreating); }
                set { SetForm(ref gfrmSendLogs_instance, value); }
            }
            private gfrmSendLogs gfrmSendLogs_instance;
            private bool gfrmSendLogs_isCreating;

            /// <summary>
            /// Another property that shares its type's name. SystemInfo inside
            /// GetForm&lt;SystemInfo&gt; refers to the form type in this project, not to the
            /// property.
            /// </summary>
            public SystemInfo SystemInfo
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<SystemInfo>(ref SystemInfo_instance, ref SystemInfo_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref SystemInfo_instance, value); }
            }
            private SystemInfo SystemInfo_instance;
            private bool SystemInfo_isCreating;

            public clsFrmStockChange frmStockChange
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmStockChange>(ref frmStockChange_instance, ref frmStockChange_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmStockChange_instance, value); }
            }
            private clsFrmStockChange frmStockChange_instance;
            private bool frmStockChange_isCreating;

            public ScanTest ScanTest
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<ScanTest>(ref ScanTest_instance, ref ScanTest_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref ScanTest_instance, value); }
            }
            private ScanTest ScanTest_instance;
            private bool ScanTest_isCreating;

            /// <summary>
            /// There is one cached InputForm per thread. Two uses of MyProject.Forms.InputForm on
            /// the same thread therefore share one window and whatever its controls hold.
            /// </summary>
            public InputForm InputForm
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<InputForm>(ref InputForm_instance, ref InputForm_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref InputForm_instance, value); }
            }
            private InputForm InputForm_instance;
            private bool InputForm_isCreating;

            /// <summary>
            /// Once a Splash has been disposed, for example after a modeless Close, reading this
            /// property builds a new Splash instead of returning null or the old object.
            /// </summary>
            public Splash Splash
            {
                get { return GetForm<Splash>(ref Splash_instance, ref Splash_isCreating); }
                set { SetForm(ref Splash_instance, value); }
            }
            private Splash Splash_instance;
            private bool Splash_isCreating;

            public gfrmItems gfrmItems
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmItems>(ref gfrmItems_instance, ref gfrmItems_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmItems_instance, value); }
            }
            private gfrmItems gfrmItems_instance;
            private bool gfrmItems_isCreating;

            public clsFrmBins frmBins
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmBins>(ref frmBins_instance, ref frmBins_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmBins_instance, value); }
            }
            private clsFrmBins frmBins_instance;
            private bool frmBins_isCreating;

            /// <summary>
            /// Exposed as frmAdjustments (plural) while the type is clsFrmAdjustment (singular).
            /// </summary>
            public clsFrmAdjustment frmAdjustments
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmAdjustment>(ref frmAdjustments_instance, ref frmAdjustments_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmAdjustments_instance, value); }
            }
            private clsFrmAdjustment frmAdjustments_instance;
            private bool frmAdjustments_isCreating;

            public clsFrmExpenses frmExpenses
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmExpenses>(ref frmExpenses_instance, ref frmExpenses_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmExpenses_instance, value); }
            }
            private clsFrmExpenses frmExpenses_instance;
            private bool frmExpenses_isCreating;

            public clsFrmPhysicals frmPhysicals
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmPhysicals>(ref frmPhysicals_instance, ref frmPhysicals_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmPhysicals_instance, value); }
            }
            private clsFrmPhysicals frmPhysicals_instance;
            private bool frmPhysicals_isCreating;

            public clsFrmReceipts frmReceipts
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmReceipts>(ref frmReceipts_instance, ref frmReceipts_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmReceipts_instance, value); }
            }
            private clsFrmReceipts frmReceipts_instance;
            private bool frmReceipts_isCreating;

            /// <summary>
            /// This property and FrmShipmentRelease start with an upper-case F, unlike frmLots or
            /// frmReceipts. C# is case-sensitive, so callers must use this exact spelling.
            /// </summary>
            public clsFrmShipmentLoading FrmShipmentLoading
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmShipmentLoading>(ref FrmShipmentLoading_instance, ref FrmShipmentLoading_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref FrmShipmentLoading_instance, value); }
            }
            private clsFrmShipmentLoading FrmShipmentLoading_instance;
            private bool FrmShipmentLoading_isCreating;

            public clsFrmShipmentRelease FrmShipmentRelease
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmShipmentRelease>(ref FrmShipmentRelease_instance, ref FrmShipmentRelease_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref FrmShipmentRelease_instance, value); }
            }
            private clsFrmShipmentRelease FrmShipmentRelease_instance;
            private bool FrmShipmentRelease_isCreating;

            public gfrmUpdate gfrmUpdate
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmUpdate>(ref gfrmUpdate_instance, ref gfrmUpdate_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmUpdate_instance, value); }
            }
            private gfrmUpdate gfrmUpdate_instance;
            private bool gfrmUpdate_isCreating;

            public ltmAssignIC ltmAssignIC
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<ltmAssignIC>(ref ltmAssignIC_instance, ref ltmAssignIC_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref ltmAssignIC_instance, value); }
            }
            private ltmAssignIC ltmAssignIC_instance;
            private bool ltmAssignIC_isCreating;

            public clsFrmDefaultBin frmDefaultBin
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmDefaultBin>(ref frmDefaultBin_instance, ref frmDefaultBin_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmDefaultBin_instance, value); }
            }
            private clsFrmDefaultBin frmDefaultBin_instance;
            private bool frmDefaultBin_isCreating;

            public clsFrmBackFlush frmBackFlush
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmBackFlush>(ref frmBackFlush_instance, ref frmBackFlush_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmBackFlush_instance, value); }
            }
            private clsFrmBackFlush frmBackFlush_instance;
            private bool frmBackFlush_isCreating;

            public clsFrmDirectReceiving frmDirectReceiving
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmDirectReceiving>(ref frmDirectReceiving_instance, ref frmDirectReceiving_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmDirectReceiving_instance, value); }
            }
            private clsFrmDirectReceiving frmDirectReceiving_instance;
            private bool frmDirectReceiving_isCreating;

            /// <summary>
            /// The flag field starts with an upper-case F while the instance field starts with
            /// lower-case f. The two are paired only through the ref arguments on the next line, so
            /// renaming either one means changing that line too.
            /// </summary>
            public clsFrmInspectionReceiptPO frmInspectionReceiptPO
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmInspectionReceiptPO>(ref frmInspectionReceiptPO_instance, ref FrmInspectionReceiptPO_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmInspectionReceiptPO_instance, value); }
            }
            private clsFrmInspectionReceiptPO frmInspectionReceiptPO_instance;
            private bool FrmInspectionReceiptPO_isCreating;

            /// <summary>
            /// This property uses the same mixed-case field naming as frmInspectionReceiptPO, and
            /// it has its own separate cache.
            /// </summary>
            public clsFrmInspectionReceiptWIP frmInspectionReceiptWIP
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmInspectionReceiptWIP>(ref frmInspectionReceiptWIP_instance, ref FrmInspectionReceiptWIP_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmInspectionReceiptWIP_instance, value); }
            }
            private clsFrmInspectionReceiptWIP frmInspectionReceiptWIP_instance;
            private bool FrmInspectionReceiptWIP_isCreating;

            public clsFrmBackground frmBackground
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmBackground>(ref frmBackground_instance, ref frmBackground_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmBackground_instance, value); }
            }
            private clsFrmBackground frmBackground_instance;
            private bool frmBackground_isCreating;

            public clsFrmBinTransfer frmBinTransfer
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmBinTransfer>(ref frmBinTransfer_instance, ref frmBinTransfer_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmBinTransfer_instance, value); }
            }
            private clsFrmBinTransfer frmBinTransfer_instance;
            private bool frmBinTransfer_isCreating;

            public ltmMenu ltmMenu
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<ltmMenu>(ref ltmMenu_instance, ref ltmMenu_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref ltmMenu_instance, value); }
            }
            private ltmMenu ltmMenu_instance;
            private bool ltmMenu_isCreating;

            public ltmReviewLoad ltmReviewLoad
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<ltmReviewLoad>(ref ltmReviewLoad_instance, ref ltmReviewLoad_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref ltmReviewLoad_instance, value); }
            }
            private ltmReviewLoad ltmReviewLoad_instance;
            private bool ltmReviewLoad_isCreating;

            public clsFrmJobAllocations frmJobAllocations
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmJobAllocations>(ref frmJobAllocations_instance, ref frmJobAllocations_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmJobAllocations_instance, value); }
            }
            private clsFrmJobAllocations frmJobAllocations_instance;
            private bool frmJobAllocations_isCreating;

            /// <summary>
            /// gfrmMain is not one of the names ClearAllForms keeps. When that method reaches a
            /// listed gfrmMain, it disposes it like any other form.
            /// </summary>
            public gfrmMain gfrmMain
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmMain>(ref gfrmMain_instance, ref gfrmMain_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmMain_instance, value); }
            }
            private gfrmMain gfrmMain_instance;
            private bool gfrmMain_isCreating;

            public clsFrmJobIssues frmJobIssues
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmJobIssues>(ref frmJobIssues_instance, ref frmJobIssues_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmJobIssues_instance, value); }
            }
            private clsFrmJobIssues frmJobIssues_instance;
            private bool frmJobIssues_isCreating;

            public clsFrmJobReservations frmJobReservations
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmJobReservations>(ref frmJobReservations_instance, ref frmJobReservations_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmJobReservations_instance, value); }
            }
            private clsFrmJobReservations frmJobReservations_instance;
            private bool frmJobReservations_isCreating;

            public gfrmNew gfrmNew
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<gfrmNew>(ref gfrmNew_instance, ref gfrmNew_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref gfrmNew_instance, value); }
            }
            private gfrmNew gfrmNew_instance;
            private bool gfrmNew_isCreating;

            public ltmUnAssignIC ltmUnAssignIC
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<ltmUnAssignIC>(ref ltmUnAssignIC_instance, ref ltmUnAssignIC_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref ltmUnAssignIC_instance, value); }
            }
            private ltmUnAssignIC ltmUnAssignIC_instance;
            private bool ltmUnAssignIC_isCreating;

            public ltmUnitStatus ltmUnitStatus
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<ltmUnitStatus>(ref ltmUnitStatus_instance, ref ltmUnitStatus_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref ltmUnitStatus_instance, value); }
            }
            private ltmUnitStatus ltmUnitStatus_instance;
            private bool ltmUnitStatus_isCreating;

            public clsFrmConnection frmConnection
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmConnection>(ref frmConnection_instance, ref frmConnection_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmConnection_instance, value); }
            }
            private clsFrmConnection frmConnection_instance;
            private bool frmConnection_isCreating;

            public clsFrmDirectRequisitions frmDirectRequisitions
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmDirectRequisitions>(ref frmDirectRequisitions_instance, ref frmDirectRequisitions_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref frmDirectRequisitions_instance, value); }
            }
            private clsFrmDirectRequisitions frmDirectRequisitions_instance;
            private bool frmDirectRequisitions_isCreating;

            public clsFrmJobReceipts clsFrmJobReceipts
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmJobReceipts>(ref clsFrmJobReceipts_instance, ref clsFrmJobReceipts_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmJobReceipts_instance, value); }
            }
            private clsFrmJobReceipts clsFrmJobReceipts_instance;
            private bool clsFrmJobReceipts_isCreating;

            public clsFrmKitIssues clsFrmKitIssues
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmKitIssues>(ref clsFrmKitIssues_instance, ref clsFrmKitIssues_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmKitIssues_instance, value); }
            }
            private clsFrmKitIssues clsFrmKitIssues_instance;
            private bool clsFrmKitIssues_isCreating;

            public clsFrmLPAdd clsFrmLPAdd
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPAdd>(ref clsFrmLPAdd_instance, ref clsFrmLPAdd_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPAdd_instance, value); }
            }
            private clsFrmLPAdd clsFrmLPAdd_instance;
            private bool clsFrmLPAdd_isCreating;

            public clsFrmLPAddPlate clsFrmLPAddPlate
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPAddPlate>(ref clsFrmLPAddPlate_instance, ref clsFrmLPAddPlate_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPAddPlate_instance, value); }
            }
            private clsFrmLPAddPlate clsFrmLPAddPlate_instance;
            private bool clsFrmLPAddPlate_isCreating;

            public clsFrmLPAddStock clsFrmLPAddStock
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPAddStock>(ref clsFrmLPAddStock_instance, ref clsFrmLPAddStock_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPAddStock_instance, value); }
            }
            private clsFrmLPAddStock clsFrmLPAddStock_instance;
            private bool clsFrmLPAddStock_isCreating;

            public clsFrmLPCheck clsFrmLPCheck
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPCheck>(ref clsFrmLPCheck_instance, ref clsFrmLPCheck_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPCheck_instance, value); }
            }
            private clsFrmLPCheck clsFrmLPCheck_instance;
            private bool clsFrmLPCheck_isCreating;

            public clsFrmLPBinTransfers clsFrmLPBinTransfers
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPBinTransfers>(ref clsFrmLPBinTransfers_instance, ref clsFrmLPBinTransfers_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPBinTransfers_instance, value); }
            }
            private clsFrmLPBinTransfers clsFrmLPBinTransfers_instance;
            private bool clsFrmLPBinTransfers_isCreating;

            public clsFrmLPJobReceiptByLP clsFrmLPJobReceiptByLP
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPJobReceiptByLP>(ref clsFrmLPJobReceiptByLP_instance, ref clsFrmLPJobReceiptByLP_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPJobReceiptByLP_instance, value); }
            }
            private clsFrmLPJobReceiptByLP clsFrmLPJobReceiptByLP_instance;
            private bool clsFrmLPJobReceiptByLP_isCreating;

            public clsFrmLPReceiptFromInspection clsFrmLPReceiptFromInspection
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPReceiptFromInspection>(ref clsFrmLPReceiptFromInspection_instance, ref clsFrmLPReceiptFromInspection_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPReceiptFromInspection_instance, value); }
            }
            private clsFrmLPReceiptFromInspection clsFrmLPReceiptFromInspection_instance;
            private bool clsFrmLPReceiptFromInspection_isCreating;

            public clsFrmLPPOReceiptByLP clsFrmLPPOReceiptByLP
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPPOReceiptByLP>(ref clsFrmLPPOReceiptByLP_instance, ref clsFrmLPPOReceiptByLP_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPPOReceiptByLP_instance, value); }
            }
            private clsFrmLPPOReceiptByLP clsFrmLPPOReceiptByLP_instance;
            private bool clsFrmLPPOReceiptByLP_isCreating;

            public clsFrmLPJobIssues clsFrmLPJobIssues
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPJobIssues>(ref clsFrmLPJobIssues_instance, ref clsFrmLPJobIssues_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPJobIssues_instance, value); }
            }
            private clsFrmLPJobIssues clsFrmLPJobIssues_instance;
            private bool clsFrmLPJobIssues_isCreating;

            public clsFrmLPJobIssuesNegative clsFrmLPJobIssuesNegative
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPJobIssuesNegative>(ref clsFrmLPJobIssuesNegative_instance, ref clsFrmLPJobIssuesNegative_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPJobIssuesNegative_instance, value); }
            }
            private clsFrmLPJobIssuesNegative clsFrmLPJobIssuesNegative_instance;
            private bool clsFrmLPJobIssuesNegative_isCreating;

            public clsFrmLPBuildKit clsFrmLPBuildKit
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPBuildKit>(ref clsFrmLPBuildKit_instance, ref clsFrmLPBuildKit_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPBuildKit_instance, value); }
            }
            private clsFrmLPBuildKit clsFrmLPBuildKit_instance;
            private bool clsFrmLPBuildKit_isCreating;

            public clsFrmLPDelPlate clsFrmLPDelPlate
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPDelPlate>(ref clsFrmLPDelPlate_instance, ref clsFrmLPDelPlate_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPDelPlate_instance, value); }
            }
            private clsFrmLPDelPlate clsFrmLPDelPlate_instance;
            private bool clsFrmLPDelPlate_isCreating;

            public clsFrmLPDelStock clsFrmLPDelStock
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPDelStock>(ref clsFrmLPDelStock_instance, ref clsFrmLPDelStock_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPDelStock_instance, value); }
            }
            private clsFrmLPDelStock clsFrmLPDelStock_instance;
            private bool clsFrmLPDelStock_isCreating;

            public clsFrmLPStockTransfer clsFrmLPStockTransfer
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPStockTransfer>(ref clsFrmLPStockTransfer_instance, ref clsFrmLPStockTransfer_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPStockTransfer_instance, value); }
            }
            private clsFrmLPStockTransfer clsFrmLPStockTransfer_instance;
            private bool clsFrmLPStockTransfer_isCreating;

            public clsFrmLPJobReceipt clsFrmLPJobReceipt
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPJobReceipt>(ref clsFrmLPJobReceipt_instance, ref clsFrmLPJobReceipt_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPJobReceipt_instance, value); }
            }
            private clsFrmLPJobReceipt clsFrmLPJobReceipt_instance;
            private bool clsFrmLPJobReceipt_isCreating;

            public clsFrmLPLabel clsFrmLPLabel
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPLabel>(ref clsFrmLPLabel_instance, ref clsFrmLPLabel_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPLabel_instance, value); }
            }
            private clsFrmLPLabel clsFrmLPLabel_instance;
            private bool clsFrmLPLabel_isCreating;

            /// <summary>
            /// The type name uses a lower-case frm. The property, field and flag copy that casing
            /// exactly.
            /// </summary>
            public clsfrmLPFinishing clsfrmLPFinishing
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsfrmLPFinishing>(ref clsfrmLPFinishing_instance, ref clsfrmLPFinishing_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsfrmLPFinishing_instance, value); }
            }
            private clsfrmLPFinishing clsfrmLPFinishing_instance;
            private bool clsfrmLPFinishing_isCreating;

            public clsFrmLPMerge clsFrmLPMerge
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPMerge>(ref clsFrmLPMerge_instance, ref clsFrmLPMerge_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPMerge_instance, value); }
            }
            private clsFrmLPMerge clsFrmLPMerge_instance;
            private bool clsFrmLPMerge_isCreating;

            public clsFrmLPHoldOn clsFrmLPHoldOn
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPHoldOn>(ref clsFrmLPHoldOn_instance, ref clsFrmLPHoldOn_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPHoldOn_instance, value); }
            }
            private clsFrmLPHoldOn clsFrmLPHoldOn_instance;
            private bool clsFrmLPHoldOn_isCreating;

            public clsFrmLPHoldOff clsFrmLPHoldOff
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPHoldOff>(ref clsFrmLPHoldOff_instance, ref clsFrmLPHoldOff_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPHoldOff_instance, value); }
            }
            private clsFrmLPHoldOff clsFrmLPHoldOff_instance;
            private bool clsFrmLPHoldOff_isCreating;

            public clsFrmLPStatusChange clsFrmLPStatusChange
            {
                 [System.Diagnostics.DebuggerStepThrough]
                get { return GetForm<clsFrmLPStatusChange>(ref clsFrmLPStatusChange_instance, ref clsFrmLPStatusChange_isCreating); }
                 [System.Diagnostics.DebuggerStepThrough]
                set { SetForm(ref clsFrmLPStatusChange_instance, value); }
            }
            private clsFrmLPStatusChange clsFrmLPStatusChange_instance;
            private bool clsFrmLPStatusChange_isCreating;

            /// <summary>
            /// Shared builder behind every getter. It takes the backing field and the creation flag
            /// by ref, so one generic method can serve all properties while still writing into each
            /// property's own fields. It rebuilds the form when the field is null or holds a
            /// disposed form; otherwise it returns the cached form unchanged.
            /// </summary>
            private static T GetForm<T>(ref T instance, ref bool isCreating) where T : System.Windows.Forms.Form, new()
            {
                if (instance == null || instance.IsDisposed)
                {
                    // The flag is already true only when this same property is being constructed
                    // further up the call stack, for example when the form's constructor reads its
                    // own property. Without this check, that re-entry would start another
                    // construction.
                    if (isCreating)
                        throw new InvalidOperationException("WinForms_RecursiveFormCreate");
                    isCreating = true;
                    try
                    {
                        // new T() under the new() constraint is carried out through
                        // Activator.CreateInstance. Activator wraps an exception thrown by the
                        // form's constructor in a TargetInvocationException, which is what the
                        // catch below unwraps.
                        instance = new T();
                        // Runs only after the constructor returns normally, so Forms never
                        // receives a half-built form.
                        Forms.Add(instance);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Passes the constructor's own exception on as InnerException, so callers
                        // see the real cause rather than the reflection wrapper. The message is
                        // this literal string.
                        throw new InvalidOperationException("WinForms_SeeInnerException", ex.InnerException);
                    }
                    finally
                    {
                        // Runs on both success and failure. A failed build therefore does not
                        // leave the flag set, which would otherwise make every later read of this
                        // property throw the recursion error.
                        isCreating = false;
                    }
                }

                // Either the form built above, or the cached one when it existed and was not
                // disposed.
                return instance;
            }
            /// <summary>
            /// There are three cases. Setting the value the field already holds does nothing;
            /// setting null disposes the cached form, removes it from Forms and nulls the field;
            /// setting any other form throws ArgumentException. Because the field is passed by ref,
            /// the null case clears the caller's field directly.
            /// </summary>
            internal static void SetForm<T>(ref T instance, T value) where T : System.Windows.Forms.Form
            {
                if (instance != value)
                {
                    if (value == null)
                    {
                        // Disposes the form before removing it from the list, so the window is
                        // released even though the list no longer tracks it. This line is reached
                        // only when the cached field is non-null, because a null field with a null
                        // value is caught by the equality check above.
                        instance.Dispose();
                        // ArrayList.Remove drops the first matching reference and does nothing if
                        // the form is absent, so a form that has already left the list causes no
                        // error here.
                        Forms.Remove(instance);
                        // Clears the cached field, so the next read through the matching getter
                        // builds a new form.
                        instance = null;
                    }
                    else
                        throw new ArgumentException("Property can only be set to null");
                }
            }

            /// <summary>
            /// Disposes listed forms except those whose ToString contains clsFrmRunLoop,
            /// gfrmProgram or clsFrmEmployee. It works on the shared list, so forms built on any
            /// thread are affected.
            /// </summary>
            public static void ClearAllForms()
            {
                // Starts at the last index. With an empty list this is -1 and the loop body does
                // not run.
                var iCounter = Forms.Count - 1;
                // Walks from high to low index. When SetForm removes the current entry, only
                // entries after it shift, and those have already been visited, so the lower
                // indices still point at unvisited forms.
                while (iCounter > 0)
                {
                    try
                    {
                        // Entries are stored as object in the ArrayList, so each one is cast back
                        // to Form here.
                        Form f = (Form)Forms[iCounter];
                        // For a Form, ToString returns the full type name followed by ", Text: "
                        // and the caption. The checks below therefore also match a form whose
                        // caption contains one of the three names, and such a form is kept.
                        string fName = f.ToString();
                        // A case-sensitive substring test against the three kept names. A form
                        // whose type name merely contains one of them, such as a type named
                        // clsFrmEmployeeList, is also kept.
                        if (!fName.Contains("clsFrmRunLoop") && !fName.Contains("gfrmProgram") && !fName.Contains("clsFrmEmployee"))
                        {
                            // Passes a local copy, so the form is disposed and removed from Forms,
                            // but the property's backing field still holds the disposed form. That
                            // field is replaced when its getter next runs, through the IsDisposed
                            // check.
                            SetForm(ref f, null);
                            f = null;
                        }
                    }
                    catch
                    {
                    }
                    // Moves to the next lower index, whether or not the current form was disposed.
                    iCounter = iCounter - 1;
                }
            }
        }
    }
}
