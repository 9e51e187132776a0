/*
 * Sets up the application for the pick-to-LP mode. PickToLP implements IIndividualSystem,
 * reporting no alternate post and eFieldType.SO as its entry field, and its Settings call fills
 * GlobalInfo's names, flags and direction and points the item list's column and sort slots at the
 * matching GlobalInfo.Info columns.
 */
namespace SelbeNo
{
    public partial class PickToLP : IIndividualSystem
    {
        #region Private Data
        private static bool bUpdate;
        private static eEntryType iEntry;
        /// <summary>
        /// Static, so every instance shares it; Settings sets it to Order each time it runs.
        /// </summary>
        private static eEntryType iDefaultEntry;
        #endregion

        #region Implementation of IIndividualSystem
        bool IIndividualSystem.AlternatePost()
        {
            return false;
        }

        public eFieldType EntryType()
        {
            return eFieldType.SO;
        }

        /// <summary>
        /// Settings writes only shared global state, so it must run before screens read GlobalInfo
        /// names or the item column mappings.
        /// </summary>
        public void Settings()
        {
            iDefaultEntry = eEntryType.Order;
            GlobalInfo.gblSystemNameLocal = "Visual Pick to LP";
            GlobalInfo.gblName = "Visual Pick To LP";
            GlobalInfo.gblSystem = "Pick To LP";
            GlobalInfo.gblNewInfo = "Orders";
            GlobalInfo.gblMsg = "Order";
            GlobalInfo.gblInfoName = "Order";
            GlobalInfo.gblCheckComplete = true;
            GlobalInfo.gblDirection = GlobalInfo.Direction.PutAwayOrCount;

            // Columns and sort are reset first, so any mapping left by an earlier setup is cleared
            // before these getters are assigned.
            GlobalInfo.Items.ResetColumns();
            GlobalInfo.Items.ResetSort();
            GlobalInfo.Items.ExtraColumn = GlobalInfo.Info.GetOrderColumn;
            GlobalInfo.Items.StockCodeColumn = GlobalInfo.Info.GetStockCodeColumn;
            GlobalInfo.Items.QuantityColumn = GlobalInfo.Info.GetQtyColumn;
            GlobalInfo.Items.BinColumn = GlobalInfo.Info.GetBinColumn;
            GlobalInfo.Items.LineColumn = GlobalInfo.Info.GetLineColumn;
            GlobalInfo.Items.WhseColumn = GlobalInfo.Info.GetWhseColumn;
            GlobalInfo.Items.DescColumn = GlobalInfo.Info.GetDescColumn;
            GlobalInfo.Items.CodeColumn = GlobalInfo.Info.GetCodeColumn;
            GlobalInfo.Items.LotColumn = GlobalInfo.Info.GetLotColumn;
            GlobalInfo.Items.ItemColumn = GlobalInfo.Info.Columns;
            GlobalInfo.Items.InfoSort = 0; // Order Number
            GlobalInfo.Items.StockCodeSort = 1; // Stock Code
        }
        #endregion

        #region Constructors
        public PickToLP() : base()
        {
        }
        #endregion
    }
}
