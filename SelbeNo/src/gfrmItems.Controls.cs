/*
 * Exposes the form's menu items, Go button and input box as properties whose setters move one
 * event handler from the control being replaced onto the newly assigned one, so assigning a
 * control is what wires its events. The constants region declares delegate types and small enums
 * for comment display, LP basis and the current entry field.
 */
using System.Windows.Forms;

namespace SelbeNo
{
	public partial class gfrmItems : FormBase, IWideMode
    {
		#region " Windows Controls"
        /// <summary>
        /// Setter unhooks cMenuClear_Click from the old menu item and hooks it to the new one;
        /// assigning null only unhooks. Every control property below follows the same pattern with
        /// its own handler.
        /// </summary>
        internal System.Windows.Forms.MenuItem cMenuClear
        {
            get { return withEventsField_cMenuClear; }
            set
            {
                // Unhooking first keeps the handler off a discarded item, and stops it firing
                // twice when the same item is assigned again.
                if (withEventsField_cMenuClear != null)
                {
                    withEventsField_cMenuClear.Click -= cMenuClear_Click;
                }
                withEventsField_cMenuClear = value;
                if (withEventsField_cMenuClear != null)
                {
                    withEventsField_cMenuClear.Click += cMenuClear_Click;
                }
            }
        }
        internal System.Windows.Forms.MenuItem cMenuBins
        {
            get { return withEventsField_cMenuBins; }
            set
            {
                if (withEventsField_cMenuBins != null)
                {
                    withEventsField_cMenuBins.Click -= cMenuBins_Click;
                }
                withEventsField_cMenuBins = value;
                if (withEventsField_cMenuBins != null)
                {
                    withEventsField_cMenuBins.Click += cMenuBins_Click;
                }
            }
        }
        internal System.Windows.Forms.MenuItem cMenuComments
        {
            get { return withEventsField_cMenuComments; }
            set
            {
                if (withEventsField_cMenuComments != null)
                {
                    withEventsField_cMenuComments.Click -= cMenuComments_Click;
                }
                withEventsField_cMenuComments = value;
                if (withEventsField_cMenuComments != null)
                {
                    withEventsField_cMenuComments.Click += cMenuComments_Click;
                }
            }
        }
        internal System.Windows.Forms.MenuItem cMenuChange
        {
            get { return withEventsField_cMenuChange; }
            set
            {
                if (withEventsField_cMenuChange != null)
                {
                    withEventsField_cMenuChange.Click -= cMenuChange_Click;
                }
                withEventsField_cMenuChange = value;
                if (withEventsField_cMenuChange != null)
                {
                    withEventsField_cMenuChange.Click += cMenuChange_Click;
                }
            }
        }
        internal System.Windows.Forms.Button btnGo
        {
            get { return withEventsField_btnGo; }
            set
            {
                if (withEventsField_btnGo != null)
                {
                    withEventsField_btnGo.Click -= btnGo_Click;
                }
                withEventsField_btnGo = value;
                if (withEventsField_btnGo != null)
                {
                    withEventsField_btnGo.Click += btnGo_Click;
                }
            }
        }
        /// <summary>
        /// The input box is wired through KeyPress, not Click, so key handling starts only once a
        /// text box is assigned here.
        /// </summary>
        internal System.Windows.Forms.TextBox txtInput
        {
            get { return withEventsField_txtInput; }
            set
            {
                if (withEventsField_txtInput != null)
                {
                    withEventsField_txtInput.KeyPress -= txtInput_KeyPress;
                }
                withEventsField_txtInput = value;
                if (withEventsField_txtInput != null)
                {
                    withEventsField_txtInput.KeyPress += txtInput_KeyPress;
                }
            }
        }
        internal System.Windows.Forms.MenuItem cMenuScanEntry
        {
            get { return withEventsField_cMenuScanEntry; }
            set
            {
                if (withEventsField_cMenuScanEntry != null)
                {
                    withEventsField_cMenuScanEntry.Click -= cMenuScanEntry_Click;
                }
                withEventsField_cMenuScanEntry = value;
                if (withEventsField_cMenuScanEntry != null)
                {
                    withEventsField_cMenuScanEntry.Click += cMenuScanEntry_Click;
                }
            }
        }
		#endregion
		
		#region " Constants"
		/// <summary>
		/// Parameterless delegate types; CallAskSerial returns a bool and the others return
		/// nothing.
		/// </summary>
		private delegate bool CallAskSerial();
		private delegate void CallInputBox();
		private delegate void CallPackStatusClosed();
        /// <summary>
        /// Numbered 0 to 2, so an unset field of this type reads as No.
        /// </summary>
        private enum DisplayComments
        {
            No = 0,
            OnRequest = 1,
            Automatic = 2,
        }
		private delegate void DoLoadData();
		private delegate void DoProcessScans();
        /// <summary>
        /// None is 0, so an unset LPBasis value reads as None rather than Quantity or Carton.
        /// </summary>
        private enum LPBasis
        {
            None = 0,
            Quantity = 1,
            Carton = 2,
        }
        /// <summary>
        /// Field identifiers counted up from NoField at 0; the main entry fields run from
        /// FirstField (1) to StkQty (7).
        /// </summary>
        private enum eCurrentField
        {
            NoField = 0,
            FirstField,
            Stock,
            Bin,
            Lot,
            Serial,
            Qty,
            StkQty,
            PopupInputs,
            /// <summary>
            /// Item8 takes the same value as PopupInputs, 8, so BinInput continues the count at 9.
            /// Two names share one value, and converting 8 to a name may give either.
            /// </summary>
            Item8 = PopupInputs,
            BinInput,
            LotInput,
            SerialInput,
            QtyInput,
            Dimensions,

            /// <summary>
            /// The blank line does not affect numbering: PackageTracking follows Dimensions at 14,
            /// and PackNumber ends the list at 23.
            /// </summary>
            PackageTracking,
            PackMark,
            PackCode,
            PackDimensions,
            PalletTracking,
            PalletMark,
            PalletCode,
            PalletDimensions,
            TareNumber,
            PackNumber,
        }
        #endregion

	}
}
