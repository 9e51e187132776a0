/*
 * Gathers stock codes and retrieves them in one batch. Init must run first, because Add does
 * nothing while the list is null. Retrieve sends any gathered codes and then drops the list, so
 * Init is needed again before the next batch.
 */
using System.Collections.Generic;
namespace SelbeNo
{
    public class StockCodeList
    {
        private List<string> stockCodes;

        public void Init()
        {
            stockCodes = new List<string>();
        }

        private void Clear()
        {
            stockCodes = null;
        }

        public void Retrieve()
        {
            if (stockCodes != null && stockCodes.Count > 0)
            {
                gmdlStockCodes.RetrieveMultipleCodes(stockCodes);
            }

            Clear();
        }

        public void Add()
        {
            // Adds the current item's code only for a Query stock table, and only when the stock
            // lookup for that code fails.
            if (stockCodes != null && GlobalInfo.Info.StockTable == gclsInfo.eStockTable.Query && !GlobalInfo.StockLookup.Lookup(GlobalInfo.Items.StockCode))
            {
                stockCodes.Add(GlobalInfo.Items.StockCode);
            }
        }

    }
}
