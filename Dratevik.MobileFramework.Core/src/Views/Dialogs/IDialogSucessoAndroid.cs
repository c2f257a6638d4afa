namespace Dratevik.MobileFramework.Core.Views.Dialogs
{
    /// <summary>
    /// Success message dialog.
    /// </summary>
    public interface IDialogSucessoAndroid : IBaseDialog
    {
    }
}
