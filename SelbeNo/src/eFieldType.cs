namespace SelbeNo
{
    /// <summary>
    /// What an entry field holds; it sets the field's length, prompt and checks.
    /// </summary>
    public enum eFieldType
    {
        Unknown = 0,
        Other,
        StockCode,
        Quantity,
        Warehouse,
        Bin,
        Lot,
        Serial,
        Plate,
        ParentPlate,
        Reference,
        Notation,
        Job,
        Operation,
        PO,
        SO,
        Line,
        Dispatch,
        Shipment,
        Customer,
        Issue,
        InspectionRef,
        Location,
        WavePick,
        Button,
        ClearButton
    }
}
