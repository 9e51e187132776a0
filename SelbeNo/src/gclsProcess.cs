using System.Runtime.InteropServices;

namespace SelbeNo
{
    /// <summary>
    /// The window calls of the handheld's OS that gmdlMain.CheckHwnd uses to send DataWedge
    /// commands to the windows of a process.
    /// </summary>
    static class gclsProcess
    {
        [DllImport("coredll.dll")]
        public static extern int GetWindowThreadProcessId(int hWnd, ref int lpdwProcessId);

        [DllImport("coredll.dll")]
        public static extern int GetParent(int hWnd);

        [DllImport("coredll.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);
    }
}
