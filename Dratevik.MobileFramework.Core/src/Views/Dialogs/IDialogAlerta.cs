namespace Dratevik.MobileFramework.Core.Views.Dialogs
{
    /// <summary>
    /// Warning message dialog.
    /// </summary>
    public interface IDialogAlerta : IBaseDialog
    {
    }
}
