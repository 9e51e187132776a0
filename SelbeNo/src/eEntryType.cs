namespace SelbeNo
{
    /// <summary>
    /// The document a program's header entry asks for.
    /// </summary>
    public enum eEntryType
    {
        Unknown = 0,
        Order,
        Dispatch,
        Shipment,
        Job,
        Issue,
        WavePick
    }
}
