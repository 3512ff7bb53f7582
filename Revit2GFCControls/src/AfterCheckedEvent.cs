/*
 * AfterCheckedEvent: 
 *      1. It is a delegate which will be inherited to do something after check or uncheck a node;
 *      2. It can been used in "TreeView Related Methods Library";
 */

using System.Windows.Forms;

namespace Revit2GFCControls
{
    /// <summary>
    /// Raised with the tree node whose checked state changed.
    /// </summary>
    public delegate void AfterCheckedEvent(TreeNode node);
}
