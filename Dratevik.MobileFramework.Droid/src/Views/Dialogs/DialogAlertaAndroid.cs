using Dratevik.MobileFramework.Core.Views.Dialogs;

namespace Dratevik.MobileFramework.Droid.Views.Dialogs
{
    public class DialogAlertaAndroid : BaseDialogAndroid, Core.Views.Dialogs.IDialogAlerta
    {
        /// <summary>
        /// The alert layout must provide the text view ids the base class looks up.
        /// </summary>
        public DialogAlertaAndroid() : base(Resource.Layout.DialogAlerta) { }
    }
}
