/*
 * Declares the parameterless COM event delegate that is raised when the automation server closes.
 */
namespace AutoGRAPH
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("12bad3ab-261b-4c71-81ea-3cea13efe1b5", "AutoGRAPH.IAutoGRAPHAutomationEvents_OnCloseServerEventHandler")]
    public delegate void IAutoGRAPHAutomationEvents_OnCloseServerEventHandler();
}
