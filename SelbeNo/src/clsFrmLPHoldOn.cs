/*
 * Configures the shared hold form to put license plates on hold.
 */
namespace SelbeNo
{
    internal class clsFrmLPHoldOn : clsFrmLPHold
    {
        public clsFrmLPHoldOn() : base(gclsInfo.eProgram.eLPHoldOn)
        {
            Start("LPHoldOn", "LP Hold On");
            Program = gclsInfo.eProgram.eLPHoldOn;
        }
    }
}
