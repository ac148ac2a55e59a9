/*
 * A CheckBox subclass that adds no members of its own, so it behaves like CheckBox.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    public class RadioCheckBox : CheckBox
    {
    }
}
