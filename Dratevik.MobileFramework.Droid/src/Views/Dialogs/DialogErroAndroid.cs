using Dratevik.MobileFramework.Core.Views.Dialogs;

namespace Dratevik.MobileFramework.Droid.Views.Dialogs
{
    public class DialogErroAndroid : BaseDialogAndroid, Core.Views.Dialogs.IDialogErro
    {
        /// <summary>
        /// The error layout must provide the text view ids the base class looks up.
        /// </summary>
        public DialogErroAndroid() : base(Resource.Layout.DialogErro) { }
    }
}
