/*
 * Builds the manual record screen. It hands the view model a loading indicator and a success
 * toast, fills the two-tab pager and wires the add button and menu items to view model commands.
 * The static ApontamentoManualTabViewModel.BoletimApontamento, checked for whether it was already
 * sent, decides both whether the button shows and which menu items appear.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Manual record: tab 0 holds the record's fields, tab 1 its stops. The menu saves, deletes or
    /// resends the record; the button adds a stop.
    /// </summary>
    [Activity(Label = "@string/titulo_apontamento_manual", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ApontamentoManualTabActivity : MvxAppCompatActivity<ApontamentoManualTabViewModel>
    {
        /// <summary>
        /// Public because SimpleItemTouchHelperCallback reaches the fields tab through it.
        /// </summary>
        public ViewPager _viewPager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout has to be set before any FindViewById below, or those lookups find
            // nothing.
            SetContentView(Resource.Layout.activity_apontamento_manual_tab);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The toolbar's up arrow behaves exactly like the back key.
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            // The view model shows its loading indicator through this activity.
            ViewModel.Carregamento = new CarregamentoAndroid(this);
            ViewModel.ExibeMensagemSucessoAction = () =>
            {
                Toast.MakeText(this, AppResource.mensagemOperacaoConcluida, ToastLength.Short).Show();
            };

            // The order of this list gives the tab positions: 0 is ApontamentoManualEditFragment
            // and 1 is BoletimParadaManualFragment. Each fragment is paired with its own view
            // model type.
            var fragments = new List<MvxFragmentPagerAdapter.FragmentInfo>
            {
                new MvxFragmentPagerAdapter.FragmentInfo(GetText(Resource.String.aba_apontamento), typeof(ApontamentoManualEditFragment), typeof(ApontamentoManualEditViewModel)),
                new MvxFragmentPagerAdapter.FragmentInfo(GetText(Resource.String.aba_paradas), typeof(BoletimParadaManualFragment), typeof(BoletimParadaManualViewModel))
            };
            _viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            _viewPager.Adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, fragments);
            // The TabLayout is tied to the pager, so the tabs and the pages stay in step.
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(_viewPager);

            var fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Click += (sender, args) =>
            {
                // The view model receives the pager itself along with the click.
                ViewModel.ParadaInsumoBtnClick(_viewPager);
            };
            // A record already sent can be looked at and resent, not changed.
            if (ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor)
            {
                // Gone, unlike Invisible, also frees the space the button takes up.
                fab.Visibility = ViewStates.Gone;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.edicao_menu, menu);

            // This is the same static flag that hid the button in OnCreate. The item checks below
            // follow from it and IsEdicao: not sent and editing shows save and delete, not sent
            // and new shows save only, and sent shows resend only.
            var isEnviado = ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor;
            menu.FindItem(Resource.Id.menu_salvar).SetVisible(!isEnviado);
            menu.FindItem(Resource.Id.menu_excluir).SetVisible(!isEnviado && ViewModel.IsEdicao);
            menu.FindItem(Resource.Id.menu_reenviar).SetVisible(isEnviado);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_salvar:
                    // The command's CanExecute validates the record and shows what is missing.
                    ViewModel.SalvarCommand.Execute(null);
                    // Returning true marks the item as handled, so the base class does not also
                    // process it.
                    return true;
                case Resource.Id.menu_excluir:
                    // Deleting goes through a yes/no confirmation. No closes the dialog with
                    // Finaliza, and Yes runs ExcluirCommand.
                    var dialogConfirmacao = new DialogConfirmacaoAndroid();
                    dialogConfirmacao.SetClickBotaoNao(() =>
                    {
                        dialogConfirmacao.Finaliza();
                    });
                    dialogConfirmacao.SetClickBotaoSim(() =>
                    {
                        ViewModel.ExcluirCommand.Execute(null);
                    });
                    dialogConfirmacao.Abre(GetText(Resource.String.app_name), GetText(Resource.String.message_confirmar_exclusao));
                    return true;
                case Resource.Id.menu_reenviar:
                    ViewModel.ReenviarBoletimCommand.Execute(null);
                    return true;
            }

            // Items not handled above, such as the home item, go to the base class.
            return base.OnOptionsItemSelected(item);
        }
    }
}
