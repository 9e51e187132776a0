/*
 * Validates a license plate through an AskQueryClass lookup and a chain of switchable checks.
 * Callers set AskQuery and the Check flags, optionally StockCode and Job, and then call LookupLP.
 * It stops at the first failed rule, leaving the reason in ErrorMessage and, for stock take or
 * transfer, setting StockTakeInProcess or Transferred. The Message helpers format plate text for
 * display.
 */
namespace SelbeNo
{
    class gclsLP
    {
        public AskQueryClass AskQuery;
        public string ErrorMessage = string.Empty;
        /// <summary>
        /// These five checks are on by default; the hold, issued, transfer and en-route checks must
        /// be turned on by the caller.
        /// </summary>
        public bool CheckStockTake = true, CheckActive = true, CheckTopPlate = true, CheckStock = true, CheckWarehouse = true;
        public bool IssuedToJobOK = false;
        public bool CheckIssued = false;
        public bool CheckHold = false;
        public bool CheckTransfer = false;
        public bool CheckEnRoute = false;
        public string StockCode = string.Empty;
        public string Job = string.Empty;
        public bool StockTakeInProcess = false;
        public bool Transferred = false;
        /// <summary>
        /// Defaults to true and becomes false only when the global LPStdQtyFlag setting reads "no"
        /// in any letter case.
        /// </summary>
        public bool AllowedToExceedLPStdQty = true;

        public gclsLP()
        {
            if (GlobalInfo.Info.FindInfoString("LPStdQtyFlag").ToLower() == "no")
            {
                AllowedToExceedLPStdQty = false;
            }
        }

        public bool LookupLP(string LP)
        {
            return LookupLP(LP, "Summary");
        }

        public bool LookupLP(string LP, string ParseReturn)
        {
            ErrorMessage = string.Empty;
            if (AskQuery == null)
            {
                ErrorMessage = "Internal error - 'AskQuery' not defined";
                return false;
            }

            // Both flags are reset on every lookup so that they describe only the latest plate.
            StockTakeInProcess = false;
            Transferred = false;

            if (!AskQuery.ParseLPQuery(LP, ParseReturn))
            {
                ErrorMessage = AskQuery.ParseError;
                return false;
            }
            if (!string.IsNullOrEmpty(AskQuery.ErrorMessage))
            {
                ErrorMessage = AskQuery.ErrorMessage;
                return false;
            }
            if (CheckStockTake && !string.IsNullOrEmpty(AskQuery.Status2))
            {
                ErrorMessage = "Stock take in process for license plate";
                StockTakeInProcess = true;
                return false;
            }
            if (CheckTransfer && AskQuery.Status == "O")
            {
                ErrorMessage = "License plate has already been transferred";
                Transferred = true;
                return false;
            }
            // With IssuedToJobOK set, status "J" passes this check; any other non-"A" status
            // fails. Because status "H" or "E" also fails here, CheckActive must be off for
            // CheckHold or CheckEnRoute to be reached with such a plate.
            if (CheckActive && AskQuery.Status != "A")
            {
                if (!IssuedToJobOK || (AskQuery.Status != "J"))
                {
                    ErrorMessage = "License plate is not active";
                    return false;
                }
            }
            if (CheckIssued && AskQuery.Status != "J")
            {
                ErrorMessage = "License plate is not issued to a job";
                return false;
            }
            if (CheckHold && AskQuery.Status != "H")
            {
                ErrorMessage = "License plate is not on hold";
                return false;
            }
            if (CheckEnRoute && AskQuery.Status != "E")
            {
                ErrorMessage = "License plate is not en route";
                return false;
            }
            if (CheckTopPlate && !string.IsNullOrEmpty(AskQuery.ParentPlate))
            {
                ErrorMessage = "Top level parent license plate required!";
                return false;
            }
            if (CheckStock && AskQuery.LineDetails.Count == 0)
            {
                ErrorMessage = "No stock on license plate";
                return false;
            }
            if (CheckWarehouse && AskQuery.WarehouseRequired && string.IsNullOrEmpty(AskQuery.Warehouse))
            {
                ErrorMessage = "License plate is not in a warehouse";
                return false;
            }
            // Job must be held in the form FormatValue produces, because the plate's job is
            // formatted before the comparison.
            if (!string.IsNullOrEmpty(this.Job) && this.Job != GlobalInfo.Info.JobKey.FormatValue(AskQuery.Job))
            {
                ErrorMessage = "License plate has a different job";
                return false;
            }
            // The comparison runs only for single-stock plates, against the first line's stock
            // code.
            if (!string.IsNullOrEmpty(StockCode) && AskQuery.SingleStock && AskQuery.LineDetails[0].StockCode != StockCode)
            {
                ErrorMessage = "License plate has a different stock code";
                return (false);
            }
            return true;
        }

        /// <summary>
        /// The message must contain a {0} placeholder, which receives the plate in its display
        /// form, e.g. "License Plate '{0}'" in ErrorHeader.
        /// </summary>
        public string Message(string message, string Plate)
        {
            return string.Format(message, gmdlChecks.DisplayLP(Plate));
        }

        public string ShowMesssage(string Plate)
        {
            return Message("Checking Plate '{0}'", Plate);
        }

        public string ErrorHeader(string Plate)
        {
            return Message("License Plate '{0}'", Plate);
        }
    }
}
