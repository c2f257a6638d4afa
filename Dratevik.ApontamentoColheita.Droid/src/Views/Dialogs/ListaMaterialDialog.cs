/*
 * Shows, as a dialog over ListaParadasActivity, the material list for one stoppage and returns the
 * chosen material to that activity. The two-argument constructor keeps the activity, stores the
 * stoppage code in Arguments and builds the view model. OnCreateView fills any of these that are
 * missing, inflates the bound layout, attaches the list adapter and subscribes to the view model's
 * CloseAction.
 */
using System;

using Android.Widget;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Views;

using Dratevik.ApontamentoColheita.Core;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Binding.Droid.Views;
using Dratevik.MobileFramework.Droid.Views.Dialogs;

namespace Dratevik.ApontamentoColheita.Droid.Views.Dialogs
{

    public class ListaMaterialDialog : MvxDialogFragment<ListaMaterialViewModel>
    {
        private ListaParadasActivity _activity;

        /// <summary>
        /// Android recreates the dialog (rotation, process restore) through this constructor;
        /// OnCreateView then takes the activity and the stoppage code from the arguments.
        /// </summary>
        public ListaMaterialDialog()
        {
        }

        /// <summary>
        /// Writing the code into Arguments as well as the view model is what allows a recreated
        /// dialog to rebuild the same view model.
        /// </summary>
        public ListaMaterialDialog(ListaParadasActivity activity, int codigoParada)
        {
            _activity = activity;
            Arguments = new Bundle();
            Arguments.PutInt("codigoParada", codigoParada);
            this.ViewModel = new Core.ViewModels.ListaMaterialViewModel(codigoParada);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // After recreation the field is empty, so the hosting activity is used instead. That
            // activity must be a ListaParadasActivity, or the cast throws.
            _activity = _activity ?? (ListaParadasActivity)Activity;
            this.ViewModel = this.ViewModel ?? new Core.ViewModels.ListaMaterialViewModel(Arguments.GetInt("codigoParada"));

            var root = this.BindingInflate(Resource.Layout.dialog_list_material, null);

            var lvListaMaterial = root.FindViewById<MvxListView>(Resource.Id.lvListaMaterial);
            // The adapter reuses the activity's binding context, so list rows bind against the
            // activity rather than against the dialog.
            var adapter = new ListaMaterialAdapter(_activity, _activity.BindingContext as MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext);
            lvListaMaterial.Adapter = adapter;

            // When the view model asks to close, the dialog is dismissed, and the selection is
            // copied into the activity's view model before that activity is finished.
            ViewModel.CloseAction += () =>
            {
                this.Dismiss();
                _activity.ViewModel.MaterialSelecionado = this.ViewModel.MaterialSelecionado;
                _activity.Finish();
            };

            Dialog.SetTitle(Resource.String.titulo_lista_material);

            return root;
        }

    }
}
