/*
 * Shows the list of scheduled operations in the main content frame and lets the user narrow it by
 * plot, equipment or shift, or group it. Each filter button starts a picker activity with its own
 * request code. OnActivityResult matches that code, rebuilds or looks up the chosen item, and
 * stores it on the view model. Grouping is picked in a dialog bound to the view model, which can
 * close the dialog through a callback. When the view is destroyed, all three filters are cleared.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Clans.Fab;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, true)]
    [Register("dratevik.apontamentocolheita.droid.views.fragments.OperacoesProgramadasFragment")]
    public class OperacoesProgramadasFragment : MvxFragment<OperacoesProgramadasViewModel>
    {
        /// <summary>
        /// Request codes passed to StartActivityForResult; OnActivityResult uses them to tell which
        /// picker returned.
        /// </summary>
        public const int ResultFiltroTalhao = 1;

        public const int ResultFiltroEquipamento = 2;

        public const int ResultFiltroTurno = 3;

        /// <summary>
        /// Holds the inflated layout so every control lookup uses the same view.
        /// </summary>
        View _view;

        public override void OnStart()
        {
            var activity = (MainActivity)Activity;
            // Registers this fragment as the activity's current one, then rebuilds the options
            // menu so it can reflect this screen.
            activity.FragmentAtual = this;
            activity.InvalidateOptionsMenu();
            base.OnStart();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Falls back to a new view model when none was supplied, so the rest of the method can
            // dereference it.
            if (ViewModel == null)
            {
                ViewModel = new OperacoesProgramadasViewModel();
            }

            // Como a MainActivity está recriada esta View está sendo recriada e não usa a instância da MainActivity.
            if (ViewModel.FiltroEquipamento != null)
            {
                ViewModel.FiltroEquipamento = null;
            }

            // Gives the view model a CarregamentoAndroid built on the host activity.
            ViewModel.Carregamento = new CarregamentoAndroid(Activity);

            _view = this.BindingInflate(Resource.Layout.operacao_programada_list, null);

            // Requires the host to be an MvxCachingFragmentCompatActivity, both for the action bar
            // and for the binding context used below.
            var activity = (MvxCachingFragmentCompatActivity)Activity;
            activity.SupportActionBar.Title = GetString(Resource.String.operacoesProgramadas);

            // botão fitlro por talhão
            var btnFiltroTalhao = _view.FindViewById<FloatingActionButton>(Resource.Id.fab_filtro_talhao);
            // Opens the plot picker; the chosen plot comes back through OnActivityResult with
            // ResultFiltroTalhao.
            btnFiltroTalhao.Click += (sender, args) =>
            {
                Intent intent = new Intent(activity, typeof(FiltroTalhaoActivity));
                StartActivityForResult(intent, ResultFiltroTalhao);
            };

            // botão filtro por equipamento
            var btnFiltroEquipamento = _view.FindViewById<FloatingActionButton>(Resource.Id.fab_filtro_equipamento);
            btnFiltroEquipamento.Click += (sender, args) =>
            {
                Intent intent = new Intent(activity, typeof(FiltroEquipamentoActivity));
                StartActivityForResult(intent, ResultFiltroEquipamento);
            };

            var btnFiltroTurnos = _view.FindViewById<FloatingActionButton>(Resource.Id.fab_filtro_turnos);
            var usuario = SessaoUsuario<Usuario>.Usuario;
            // Leaders never see the shift filter; their button is hidden and no click handler is
            // attached.
            if (usuario.IsLider)
            {
                btnFiltroTurnos.Visibility = ViewStates.Gone;
            }
            else
            {
                btnFiltroTurnos.Click += (sender, args) =>
                {
                    Intent intent = new Intent(activity, typeof(FiltroTurnoActivity));
                    StartActivityForResult(intent, ResultFiltroTurno);
                };
            }

            var editTextFiltroPorAgrupador = _view.FindViewById<AppCompatEditText>(Resource.Id.edt_filtro_agrupamento);
            // Tapping the grouping field opens the grouping dialog.
            editTextFiltroPorAgrupador.Click += (sender, args) =>
            {
                AbreDialogFiltrosAgrupamento();
            };

            // Adapter customizado para HeaderView
            MvxExpandableListView listaOperacoes = _view.FindViewById<MvxExpandableListView>(Resource.Id.list);
            // The adapter shares the activity's binding context, so list items bind against the
            // same data context.
            var adapter = new OperacaoProgramadaAdapter(activity, activity.BindingContext as IMvxAndroidBindingContext);
            listaOperacoes.SetAdapter(adapter);

            // eventos relacionados a agrupamento
            var fam = _view.FindViewById<FloatingActionMenu>(Resource.Id.menu_labels_right);

            // Lets the view model show a long toast about grouping selection without knowing about
            // Android.
            ViewModel.ExibeToastAgrupamento = () =>
            {
                Android.Widget.Toast.MakeText(activity, Resource.String.msg_selecao_agrupamento_itens, Android.Widget.ToastLength.Long).Show();
            };

            return _view;
        }

        public override async void OnResume()
        {
            base.OnResume();
            // The base call runs first, then the page data is loaded asynchronously.
            await ViewModel.PreenchePagina();
        }

        /// <summary>
        /// Abre a dialog contendo a lista de filtros disponíveis para agrupar as operações programadas. 
        /// </summary>
        private void AbreDialogFiltrosAgrupamento()
        {
            var activity = (MvxCachingFragmentCompatActivity)Activity;

            var builder = new Android.App.AlertDialog.Builder(activity);

            // The dialog layout is inflated with no parent and handed to the builder below.
            var dialogView = activity.LayoutInflater.Inflate(Resource.Layout.dialog_filtros_agrupamento, null);
            var btnCancelar = dialogView.FindViewById<Button>(Resource.Id.dialog_filtro_agrup_button_cancelar);
            var recyclerView = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.dialog_filtro_agrup_recycler);
            recyclerView.Adapter = new ListaSimplesSelecaoAdapter(activity.BindingContext as IMvxAndroidBindingContext);

            builder.SetView(dialogView);
            // Show both creates and displays the dialog, so the title can be found through the
            // dialog afterwards.
            Android.App.AlertDialog dialog = builder.Show();

            var textViewTitle = dialog.FindViewById<TextView>(Resource.Id.dialogTitleFiltroAgrup);
            textViewTitle.Text = GetText(Resource.String.filtro_agrupamento_label).ToUpper();

            // Configura a bindings da list view
            var set = this.CreateBinding(recyclerView);
            // ItemsSource and ItemClick get separate binding sets, each applied right away. They
            // tie the list to FiltrosAgrupamento and to the click command.
            set.For("ItemsSource").To<OperacoesProgramadasViewModel>(vm => vm.FiltrosAgrupamento).Apply();
            set = this.CreateBinding(recyclerView);
            set.For("ItemClick").To<OperacoesProgramadasViewModel>(vm => vm.FiltroAgrupamentoClickCommand).Apply();

            btnCancelar.Click += (s, e) =>
            {
                dialog.Dismiss();
            };

            // Replaced each time the dialog opens, so the view model always closes the most recent
            // dialog, for example after a filter is picked.
            ViewModel.FecharDialogAgrupadoresAction = () =>
            {
                dialog.Dismiss();
            };
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // A filter is applied whenever data is non-null; resultCode is not checked.
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == ResultFiltroTalhao)
            {
                if (data != null)
                {
                    // The plot is rebuilt from three string extras, not looked up; a missing extra
                    // leaves that property null.
                    var talhao = new Talhao()
                    {
                        Codigo = data.GetStringExtra("CodigoTalhaoKey"),
                        Projeto = data.GetStringExtra("ProjetoKey"),
                        Regiao = data.GetStringExtra("RegiaoKey")
                    };

                    ViewModel.FiltroTalhao = talhao;
                }
            }

            if (requestCode == ResultFiltroEquipamento)
            {
                if (data != null)
                {
                    // A missing extra yields 0, which is still passed to BuscaPorCodigo.
                    int codigo = data.GetIntExtra("CodigoAssociassaoFrenteOperacao", 0);

                    var equipamentoService = new EquipamentoService();
                    ViewModel.FiltroEquipamento = equipamentoService.BuscaPorCodigo(codigo);
                }
            }

            if (requestCode == ResultFiltroTurno)
            {
                if (data != null)
                {
                    // Same pattern as equipment: the default is 0, and the shift is looked up
                    // through a new TurnoService.
                    int codigo = data.GetIntExtra("CodigoKey", 0);

                    var turnoService = new TurnoService();
                    ViewModel.FiltroTurno = turnoService.BuscaPorCodigo(codigo);
                }
            }
        }

        public override void OnDestroyView()
        {
            // Clearing the filters here means the next time the view is created, it starts with no
            // plot, equipment or shift filter.
            base.OnDestroyView();

            // Limpa os filtros selecionados
            ViewModel.FiltroTurno = null;
            ViewModel.FiltroEquipamento = null;
            ViewModel.FiltroTalhao = null;
        }
    }
}
