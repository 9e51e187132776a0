namespace SelbeNo
{
    /// <summary>
    /// Type of GlobalInfo.gblScanInfo, which is declared and never set or read.
    /// </summary>
    public class ScanInfoA
    {
    }
}
