namespace Dratevik.MobileFramework.Core.Views.Dialogs
{
    /// <summary>
    /// Error message dialog.
    /// </summary>
    public interface IDialogErro : IBaseDialog
    {
    }
}
