/*
 * Configures the shared hold form to take license plates off hold.
 */
namespace SelbeNo
{
    internal class clsFrmLPHoldOff : clsFrmLPHold
    {
        public clsFrmLPHoldOff() : base(gclsInfo.eProgram.eLPHoldOff)
        {
            Start("LPHoldOff", "LP Hold Off");
            Program = gclsInfo.eProgram.eLPHoldOff;
        }
    }
}
