/*
 * Wraps a raw window handle as an IWin32Window, so it can be passed as the owner of WinForms
 * dialogs.
 */
namespace Revit2GFCControls
{
    public class RevitWindow : System.Windows.Forms.IWin32Window
    {
        private System.IntPtr _hWnd;

        public RevitWindow(System.IntPtr hWnd)
        {
            _hWnd = hWnd;
        }

        #region IWin32Window Members

        public System.IntPtr Handle
        {
            get { return _hWnd; }
        }
        #endregion
    }
}
