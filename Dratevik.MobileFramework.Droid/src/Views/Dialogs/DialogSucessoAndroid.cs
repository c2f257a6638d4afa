/*
 * Success dialog: the base dialog behaviour over the DialogSucesso layout, whose text views the
 * base's Abre overloads fill.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dratevik.MobileFramework.Core.Views.Dialogs;

namespace Dratevik.MobileFramework.Droid.Views.Dialogs
{
    public class DialogSucessoAndroid : BaseDialogAndroid, Core.Views.Dialogs.IDialogSucessoAndroid
    {
        public DialogSucessoAndroid() : base(Resource.Layout.DialogSucesso) { }
    }
}
