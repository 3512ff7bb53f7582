// Stand-in for Revit2GFCLogin.LoginUtil (the maker's sign-in service): no sign-in service can be
// reached here, so nobody is signed in and a command behind the sign-in check stops there.
// OnlyNum is the input filter for the number fields of the rules window.
using System;
using System.Windows.Input;
using Autodesk.Revit.UI;

namespace Revit2GFCLogin
{
    public static class LoginUtil
    {
        /// <summary>
        /// Whether a signed-in user may run the command. Nobody is signed in, so this is false.
        /// </summary>
        public static bool IsLoginForCommand(UIControlledApplication application)
        {
            Console.WriteLine("[Login] not signed in: the command needs a signed-in user");
            return false;
        }

        /// <summary>
        /// Lets only digits and the editing keys through to a text box (its PreviewKeyDown): the
        /// fields take whole numbers, so letters, signs, the decimal point and shifted digits are
        /// swallowed.
        /// </summary>
        public static void OnlyNum(KeyEventArgs e)
        {
            bool shifted = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != 0;
            bool digit = (e.Key >= Key.D0 && e.Key <= Key.D9 && !shifted)
                || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
            bool editing = e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab
                || e.Key == Key.Enter || e.Key == Key.Left || e.Key == Key.Right
                || e.Key == Key.Home || e.Key == Key.End;
            e.Handled = !(digit || editing);
        }
    }
}
