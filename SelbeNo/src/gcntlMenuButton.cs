/*
 * A ButtonStyled that holds the gclsInfo.ModuleStruct given at construction and counts as a
 * submenu whenever it contains child controls.
 */
using System.Windows.Forms;

namespace SelbeNo
{
    class gcntlMenuButton : ButtonStyled
    {
        public gclsInfo.ModuleStruct ProgramModule { get; }
        public bool IsSubmenu
        {
            get
            {
                return Controls.Count > 0;
            }
        }
        public gcntlMenuButton(gclsInfo.ModuleStruct programForm)
        {
            ProgramModule = programForm;
        }

    }
}
