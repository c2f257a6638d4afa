/*
 * Drives the start/stop screen that records production and stop periods against a running
 * chronometer. The view model receives delegates to the chronometer routines, so it can start,
 * resume or end the timing without touching any views. OnCreate builds the toolbar, the indicator
 * shapes, the buttons and the selection fields, then resumes the chronometer from the view model's
 * elapsed time when the status is production or stop. The play, pause and stop buttons open
 * Horimetro dialogs whose OK handlers check the value through the view model before starting
 * production, opening the stop list for a result, or finishing. The chronometer Base, the border
 * strokes and the header colors are the shared state that the Exibe and Finaliza routines change
 * together.
 */
using System;
using Android.OS;
using Android.App;
using Android.Support.V7.Widget;
using Android.Widget;
using MvvmCross.Droid.Support.V7.AppCompat;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Android.Text;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Android.Views;
using Android.Graphics.Drawables;
using Dratevik.ApontamentoColheita.Droid.Base;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Binding.BindingContext;
using Android.Content.PM;
using Plugin.CurrentActivity;
using Android.Content;
using MvvmCross.Core.ViewModels;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    [Activity(Label = "@string/tituloApontamentoEquipamento", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustNothing)]
    public partial class ApontamentoStartStopActivity : MvxAppCompatActivity<ApontamentoStartStopViewModel>
    {
        /// <summary>
        /// Counts from its Base, which is a SystemClock.ElapsedRealtime value; the time shown is
        /// the current ElapsedRealtime minus Base.
        /// </summary>
        private Chronometer _cronometro;
        /// <summary>
        /// Mutated copy of the chronometer background, so changing the stroke color affects only
        /// this view and not other users of the same drawable resource.
        /// </summary>
        private GradientDrawable _shapeCirculoCronometro;
        /// <summary>
        /// Mutated background of the production quantity text, recolored together with the
        /// chronometer circle in every Exibe and Finaliza routine.
        /// </summary>
        private GradientDrawable _shapeCirculoProducao;
        private IDialogAlerta _dialogAlerta;
        /// <summary>
        /// One builder reused by all three Horimetro dialogs; each sets its own inflated view just
        /// before calling Create.
        /// </summary>
        private AlertDialog.Builder _alertDialogBuilder;
        /// <summary>
        /// Request code passed to StartActivityForResult for ListaParadasActivity and compared
        /// against requestCode in OnActivityResult.
        /// </summary>
        public const int ResultadoParada = 1;
        private Toolbar _toolbar;
        private RelativeLayout _layoutSumario;
        private Android.Support.Design.Widget.CollapsingToolbarLayout _collapsingLayout;
        /// <summary>
        /// Gives the view model five callbacks. The Recarrega ones take a ready chronometer Base
        /// value, the Inicia ones start counting from zero, and the Finaliza one stops and resets
        /// the display.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.IniciaCronometroTrabalhoNormalAction = IniciaCronometroTrabalhoNormal;
            ViewModel.RecarregaCronometroTrabalhoNormalAction = ExibeCronometroTrabalhoNormal;
            ViewModel.IniciaCronometroPausaAction = IniciaCronometroParada;
            ViewModel.RecarregaCronometroParadaAction = ExibeCronometroParada;
            ViewModel.FinalizaCronometroAction = FinalizaCronometro;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout has to be inflated before any FindViewById call in the helpers below, or
            // those lookups return null.
            SetContentView(Resource.Layout.fragment_apontamento_startstop);

            // Status bar colors set later with SetStatusBarColor only take effect when the window
            // draws the system bar backgrounds.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            // Chama métodos para configurações da toolbar e criação dos shapes
            CriaToolbar();
            // Has to run before the status branches below, because ExibeCronometro* uses
            // _cronometro and both shapes.
            CriaShapes();
            _layoutSumario = FindViewById<RelativeLayout>(Resource.Id.layoutSumario);
            // The same alert instance is used by the activity's handlers and by the view model.
            _dialogAlerta = new DialogAlertaAndroid();
            // Cria instância dos Dialogs
            ViewModel.DialogAlerta = _dialogAlerta;

            // Each Configura method attaches click handlers only; nothing opens until the user
            // taps.
            ConfiguraBotaoPlay();
            ConfiguraBotaoPausa();
            ConfiguraBotaoStop();
            ConfiguraEditTextProduto();
            ConfiguraEditTextFornecedorAnterior();
            ConfiguraEditTextOperacaoAnterior();
            ConfiguraEditTextProdutoAnterior();

            _alertDialogBuilder = new AlertDialog.Builder(this);

            // Recupero o quanto esta mais atrasado a operação para compensar no cronometro
            if(ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Producao)
            {
                // When no elapsed time is stored, it is derived from the wall clock since the
                // operation began. For example, a start at 10:00:00 with the current time 10:05:30
                // gives 330000 ms.
                if(ViewModel.TempoDecorridoMilisegundos == null)
                    ViewModel.TempoDecorridoMilisegundos = Convert.ToInt64((DateTime.Now - ViewModel.BoletimColheita.DataHoraIniOperacao.Value).TotalMilliseconds);

                // Moves the Base back by the elapsed time so the chronometer continues instead of
                // restarting. With ElapsedRealtime at 1000000 and 330000 elapsed, Base is 670000
                // and the display reads 05:30.
                ExibeCronometroTrabalhoNormal(SystemClock.ElapsedRealtime() - ViewModel.TempoDecorridoMilisegundos.Value);

                // Notifies the binding so the stop button's enabled state is re-read once the
                // status is known.
                ViewModel.RaisePropertyChanged(() => ViewModel.IsBotaoStopHabilitado);
            }
            else if(ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Parada)
            {
                // Same recovery as for production, but the start time comes from the current stop
                // record, which must be a BoletimParada or the cast throws.
                if(ViewModel.TempoDecorridoMilisegundos == null)
                    ViewModel.TempoDecorridoMilisegundos = Convert.ToInt64((DateTime.Now - ((BoletimParada)ViewModel.BoletimParadaAtual).DataHoraIniOperacao.Value).TotalMilliseconds);

                ExibeCronometroParada(SystemClock.ElapsedRealtime() - ViewModel.TempoDecorridoMilisegundos.Value);

                // In any other status neither branch runs, so the chronometer stays at its default
                // and the header keeps its layout colors.
                ViewModel.RaisePropertyChanged(() => ViewModel.IsBotaoStopHabilitado);
            }    
        }

        /// <summary>
        /// Sets the collapsing header title, installs the toolbar as the action bar and routes its
        /// Up arrow to OnBackPressed, which hands back navigation to the view model.
        /// </summary>
        public void CriaToolbar()
        {
            _collapsingLayout = FindViewById<Android.Support.Design.Widget.CollapsingToolbarLayout>(Resource.Id.collapsing);

            _collapsingLayout.Title = GetText(Resource.String.selecaoTipoApontamentoTitle);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(_toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            _toolbar.NavigationClick += delegate { OnBackPressed(); };

        }

        /// <summary>
        /// The null checks keep the existing shapes if this runs again, so the strokes set later
        /// are applied to the same mutated drawables.
        /// </summary>
        private void CriaShapes()
        {
            if (_cronometro == null)
            {
                // Recupero referencia dos componentes
                _cronometro = FindViewById<Chronometer>(Resource.Id.cronometro);
                // The cast requires the chronometer background to be a GradientDrawable; any other
                // drawable type throws InvalidCastException.
                _shapeCirculoCronometro = (GradientDrawable)_cronometro.Background.Mutate();
            }

            var textProducao = FindViewById<TextView>(Resource.Id.textQtdProducao);
            // Tapping the production quantity opens the number dialog, but only in the statuses
            // accepted by TextProducao_Click.
            textProducao.Click += TextProducao_Click;
            if (_shapeCirculoProducao == null)
            {
                _shapeCirculoProducao = (GradientDrawable)textProducao.Background.Mutate();
            }
        }

        /// <summary>
        /// Opens the Horimetro dialog for starting production only when the view model's validation
        /// passes; any exception it throws becomes an alert with its message.
        /// </summary>
        private void ConfiguraBotaoPlay()
        {
            ImageButton btnPlay = FindViewById<ImageButton>(Resource.Id.buttonPlay);
            btnPlay.Click += (sender, args) =>
            {
                var tempoDecorridoMinutos = TimeSpan.FromMilliseconds(CalculaTempoDecorrido()).TotalMinutes;

                try
                {
                    // ValidaInicioApontamento reports a failed check by throwing, so the dialog
                    // call below is skipped and the catch shows the message.
                    ViewModel.ValidaInicioApontamento();

                    AbreDialogHorimetroInicioProducao();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);

                    _dialogAlerta.Abre(ex.Message);
                }
            };
        }

        /// <summary>
        /// After validation, the dialog opens for production only when the production is valid, and
        /// always for stop or Abastecimento; in any other status the tap does nothing.
        /// </summary>
        private void ConfiguraBotaoPausa()
        {
            ImageButton btnPausa = FindViewById<ImageButton>(Resource.Id.buttonPause);
            btnPausa.Click += (sender, args) =>
            {
                var tempoDecorridoMinutos = TimeSpan.FromMilliseconds(CalculaTempoDecorrido()).TotalMinutes;

                try
                {
                    ViewModel.ValidaInicioApontamento();

                    if ((ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Producao && ViewModel.IsProducaoValida()) ||
                        ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Parada ||
                        ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Abastecimento)
                    {
                        AbreDialogHorimetroInicioParada();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);

                    // Unlike the play button, this alert adds the informative title before the
                    // exception message.
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), ex.Message);
                }
            };
        }

        /// <summary>
        /// Opens the finishing dialog when the status is production with a valid production, or
        /// when it is stop.
        /// </summary>
        private void ConfiguraBotaoStop()
        {
            ImageButton btnStop = FindViewById<ImageButton>(Resource.Id.buttonStop);
            btnStop.Click += (sender, args) =>
            {
                var tempoDecorridoMinutos = TimeSpan.FromMilliseconds(CalculaTempoDecorrido()).TotalMinutes;

                // && binds tighter than ||, so this reads (Producao && IsProducaoValida()) ||
                // Parada; Abastecimento is not accepted here, unlike in the pause handler.
                if ((ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Producao && ViewModel.IsProducaoValida() || ViewModel.StatusAtual == Enumerators.StatusApontamentoEnum.Parada))
                {
                    AbreDialogHorimetroFinalizacao();
                }
            };
        }

        /// <summary>
        /// Each tap opens the list dialog, sets its title and binds the RecyclerView's items and
        /// item click to the view model's list and command. The selection itself is handled by the
        /// bound command.
        /// </summary>
        private void ConfiguraEditTextProdutoAnterior()
        {
            var et = FindViewById<AppCompatEditText>(Resource.Id.autoProdutoAnterior);
            et.Click += delegate
            {
                var listaDialog = AbreDialogListaSelecao();

                var textListaTitulo = listaDialog.FindViewById<TextView>(Resource.Id.textListaTitulo);
                textListaTitulo.Text = GetText(Resource.String.selecaoTipoApontamentoProdutoAnteriorTitle).ToUpper();

                var recyclerView = listaDialog.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
                // A new binding set is created on every tap, bound to the RecyclerView of the
                // dialog just opened.
                var bindingSetRecyckler = this.CreateBinding(recyclerView);

                bindingSetRecyckler.For("ItemsSource")
                                   .To((ApontamentoStartStopViewModel vm) => vm.ListaProdutoAnterior)
                                   .Apply();

                bindingSetRecyckler.For("ItemClick")
                                  .To((ApontamentoStartStopViewModel vm) => vm.ProdutoAnteriorClickCommand)
                                  .Apply();
            };
        }

        /// <summary>
        /// Same pattern as the previous product field, bound to the previous supplier list and its
        /// click command.
        /// </summary>
        private void ConfiguraEditTextFornecedorAnterior()
        {
            var et = FindViewById<AppCompatEditText>(Resource.Id.autoFornecedorAnterior);
            et.Click += delegate
            {
                var listaDialog = AbreDialogListaSelecao();

                var textListaTitulo = listaDialog.FindViewById<TextView>(Resource.Id.textListaTitulo);
                textListaTitulo.Text = GetText(Resource.String.selecaoTipoApontamentoFornecedorAnteriorTitle).ToUpper();

                var recyclerView = listaDialog.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
                var bindingSetRecyckler = this.CreateBinding(recyclerView);

                bindingSetRecyckler.For("ItemsSource").To((ApontamentoStartStopViewModel vm) => vm.ListaFornecedorAnterior).Apply();

                bindingSetRecyckler.For("ItemClick")
                                  .To((ApontamentoStartStopViewModel vm) => vm.FornecedorAnteriorClickCommand)
                                  .Apply();
            };
        }

        /// <summary>
        /// Same pattern, bound to the previous operations list and its click command.
        /// </summary>
        private void ConfiguraEditTextOperacaoAnterior()
        {
            var et = FindViewById<AppCompatEditText>(Resource.Id.autoOperacaoAnterior);
            et.Click += delegate
            {
                var listaDialog = AbreDialogListaSelecao();

                var textListaTitulo = listaDialog.FindViewById<TextView>(Resource.Id.textListaTitulo);
                textListaTitulo.Text = GetText(Resource.String.selecaoTipoApontamentoOperacaoAnteriorTitle).ToUpper();

                var recyclerView = listaDialog.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
                var bindingSetRecyckler = this.CreateBinding(recyclerView);

                bindingSetRecyckler.For("ItemsSource").To((ApontamentoStartStopViewModel vm) => vm.ListaOperacoesAnteriores).Apply();

                bindingSetRecyckler.For("ItemClick")
                                  .To((ApontamentoStartStopViewModel vm) => vm.OperacaoAnteriorClickCommand)
                                  .Apply();
            };
        }

        /// <summary>
        /// Same pattern, bound to the current product list and its click command.
        /// </summary>
        private void ConfiguraEditTextProduto()
        {
            var et = FindViewById<AppCompatEditText>(Resource.Id.autoProduto);
            et.Click += delegate
            {
                var listaDialog = AbreDialogListaSelecao();

                var textListaTitulo = listaDialog.FindViewById<TextView>(Resource.Id.textListaTitulo);
                textListaTitulo.Text = GetText(Resource.String.selecaoTipoApontamentoProdutoTitle).ToUpper();

                var recyclerView = listaDialog.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
                var bindingSetRecyckler = this.CreateBinding(recyclerView);

                bindingSetRecyckler.For("ItemsSource").To((ApontamentoStartStopViewModel vm) => vm.ListaProdutos).Apply();

                bindingSetRecyckler.For("ItemClick")
                                  .To((ApontamentoStartStopViewModel vm) => vm.ProdutoClickCommand)
                                  .Apply();
            };
        }

        /// <summary>
        /// The base implementation is not called, so the activity never finishes itself here; the
        /// view model decides what back does.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.OnBackPressed();
        }

        /// <summary>
        /// The production quantity can be edited only while in production or Abastecimento; in any
        /// other status the tap is ignored.
        /// </summary>
        private void TextProducao_Click(object sender, EventArgs e)
        {
            if (ViewModel.StatusAtual.Equals(Enumerators.StatusApontamentoEnum.Producao) || ViewModel.StatusAtual.Equals(Enumerators.StatusApontamentoEnum.Abastecimento))
            {
                AbreDialogNumberPicker();
            }
        }

        #region [ Dialogs ]

        /// <summary>
        /// Uses its own builder instead of the shared one. Show returns the dialog right away, so
        /// the button handlers below can dismiss it.
        /// </summary>
        private void AbreDialogNumberPicker()
        {

            var numberPickerDialogBuilder = new AlertDialog.Builder(this);
            var viewDialogNumberPicker = LayoutInflater.Inflate(Resource.Layout.dialog_number_picker, null); ;

            var btnOk = viewDialogNumberPicker.FindViewById<Button>(Resource.Id.btnDialogNumberPickerOk);
            var btnCancelar = viewDialogNumberPicker.FindViewById<Button>(Resource.Id.btnDialogNumberPickerCancelar);

            var textNumero = viewDialogNumberPicker.FindViewById<EditText>(Resource.Id.editNumerPickerInteiro);

            numberPickerDialogBuilder.SetView(viewDialogNumberPicker);

            var numberPickerDialog = numberPickerDialogBuilder.Show();

            btnOk.Click += delegate (object senderNumberPicker, EventArgs argsNumberPicker)
            {
                // Blank input closes the dialog and leaves the quantity unchanged.
                if (!string.IsNullOrWhiteSpace(textNumero.Text))
                {
                    // Text that is not a whole number in int range, or a negative value, is
                    // rejected with a message.
                    int qtdProducao;
                    // For example, "12" is accepted, while "-3", "abc" or "3000000000" show the
                    // message and keep the dialog open.
                    if (!int.TryParse(textNumero.Text, out qtdProducao) || qtdProducao < 0)
                    {
                        _dialogAlerta.Abre(GetText(Resource.String.quantidadeParcialInvalido));

                        return;
                    }

                    // Assigning a property inside BoletimColheita does not notify the bindings, so
                    // the change is raised on BoletimColheita itself next.
                    ViewModel.BoletimColheita.QtdProducao = qtdProducao;
                    ViewModel.RaisePropertyChanged(() => ViewModel.BoletimColheita);
                    numberPickerDialog.Dismiss();
                }
                else
                {
                    numberPickerDialog.Dismiss();
                }


            };

            btnCancelar.Click += delegate (object senderNumberPicker, EventArgs argsNumberPicker)
            {
                numberPickerDialog.Dismiss();
            };
        }

        /// <summary>
        /// The edit text is bound to ViewModel.Horimetro, so the checks in OK read what the user
        /// typed. Production begins only after the value is present and passes IsHorimetroValido.
        /// </summary>
        private void AbreDialogHorimetroInicioProducao()
        {
            var dialogView = this.LayoutInflater.Inflate(Resource.Layout.dialog_inputtext, null);

            var textOk = dialogView.FindViewById<Button>(Resource.Id.btnDialogOk);
            var textCancelar = dialogView.FindViewById<Button>(Resource.Id.btnDialogCancelar);
            var editHorimetro = dialogView.FindViewById<EditText>(Resource.Id.editNumeroInt);

            _alertDialogBuilder.SetView(dialogView);

            var horimetroDialog = _alertDialogBuilder.Create();

            var bindingSet = this.CreateBinding(editHorimetro);
            // Binds the dialog's edit text to Horimetro through a new binding set for each dialog
            // opened.
            bindingSet.For("Text").To((ApontamentoStartStopViewModel vm) => vm.Horimetro).Apply();

            textOk.Click += (object sender, EventArgs args) =>
            {
                // An empty value and a value below the limit both keep the dialog open; the second
                // message appends HorimetroMinimo so the user sees the required minimum.
                if (!ViewModel.Horimetro.HasValue)
                {
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), GetText(Resource.String.horimetroNaoInformado));
                    return;
                }

                if (!ViewModel.IsHorimetroValido())
                {
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), $"{GetText(Resource.String.horimetroNaoValido)} {ViewModel.HorimetroMinimo.ToString()}");
                    return;
                }

                horimetroDialog.Dismiss();
                // The chronometer is stopped before the view model starts production.
                _cronometro.Stop();

                ViewModel.IniciaProducao();
            };

            // This cancel keeps the typed Horimetro, while the stop and finishing dialogs clear it
            // to null.
            textCancelar.Click += (object sender, EventArgs args) =>
            {
                horimetroDialog.Dismiss();
            };

            // Without this, the back key or a touch outside would close the dialog; here only the
            // two buttons can.
            horimetroDialog.SetCancelable(false);
            horimetroDialog.Show();
        }

        /// <summary>
        /// After a valid Horimetro, opens ListaParadasActivity for a result instead of changing
        /// state here; the stop begins in OnActivityResult.
        /// </summary>
        private void AbreDialogHorimetroInicioParada()
        {
            var dialogView = this.LayoutInflater.Inflate(Resource.Layout.dialog_inputtext, null);

            var textOk = dialogView.FindViewById<Button>(Resource.Id.btnDialogOk);
            var textCancelar = dialogView.FindViewById<Button>(Resource.Id.btnDialogCancelar);
            var editHorimetro = dialogView.FindViewById<EditText>(Resource.Id.editNumeroInt);

            _alertDialogBuilder.SetView(dialogView);

            var horimetroDialog = _alertDialogBuilder.Create();

            var bindingSet = this.CreateBinding(editHorimetro);
            bindingSet.For("Text").To((ApontamentoStartStopViewModel vm) => vm.Horimetro).Apply();

            textOk.Click += (object sender, EventArgs args) =>
            {
                if (!ViewModel.Horimetro.HasValue)
                {
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), GetText(Resource.String.horimetroNaoInformado));
                    return;
                }

                if (!ViewModel.IsHorimetroValido())
                {
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), $"{GetText(Resource.String.horimetroNaoValido)} {ViewModel.HorimetroMinimo.ToString()}");
                    return;
                }

                horimetroDialog.Dismiss();
                var listaParadaStopActivityIntent = new Intent(this, typeof(ListaParadasActivity));
                // Passes the equipment's family code to the stop list activity under the key
                // "codigoFamiliaEquipamento".
                listaParadaStopActivityIntent.PutExtra("codigoFamiliaEquipamento", ViewModel.Equipamento.CodigoFamiliaEquipamento);
                StartActivityForResult(listaParadaStopActivityIntent, ResultadoParada);
            };

            textCancelar.Click += (object sender, EventArgs args) =>
            {
                // Clears the value so the next Horimetro dialog, bound to the same property, does
                // not show this reading.
                ViewModel.Horimetro = null;
                horimetroDialog.Dismiss();
            };

            horimetroDialog.SetCancelable(false);
            horimetroDialog.Show();
        }

        /// <summary>
        /// Same checks as the other Horimetro dialogs; a valid value ends the recording through
        /// FinalizaApontamento.
        /// </summary>
        private void AbreDialogHorimetroFinalizacao()
        {
            var dialogView = this.LayoutInflater.Inflate(Resource.Layout.dialog_inputtext, null);

            var textOk = dialogView.FindViewById<Button>(Resource.Id.btnDialogOk);
            var textCancelar = dialogView.FindViewById<Button>(Resource.Id.btnDialogCancelar);
            var editHorimetro = dialogView.FindViewById<EditText>(Resource.Id.editNumeroInt);

            _alertDialogBuilder.SetView(dialogView);

            var horimetroDialog = _alertDialogBuilder.Create();

            var bindingSet = this.CreateBinding(editHorimetro);
            bindingSet.For("Text").To((ApontamentoStartStopViewModel vm) => vm.Horimetro).Apply();

            textOk.Click += (object sender, EventArgs args) =>
            {
                if (!ViewModel.Horimetro.HasValue)
                {
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), GetText(Resource.String.horimetroNaoInformado));
                    return;
                }

                if (!ViewModel.IsHorimetroValido())
                {
                    _dialogAlerta.Abre(GetText(Resource.String.toastInformativoTitulo), $"{GetText(Resource.String.horimetroNaoValido)} {ViewModel.HorimetroMinimo.ToString()}");
                    return;
                }

                horimetroDialog.Dismiss();

                ViewModel.FinalizaApontamento();
            };

            textCancelar.Click += (object sender, EventArgs args) =>
            {
                ViewModel.Horimetro = null;
                horimetroDialog.Dismiss();
            };

            horimetroDialog.SetCancelable(false);
            horimetroDialog.Show();
        }

        #endregion

        #region [ Cronometro ]

        /// <summary>
        /// Sets the header to the production color and, on Lollipop or newer where
        /// SetStatusBarColor exists, colors the status bar from a separate resource.
        /// </summary>
        private void ColoreCabecarioProducao()
        {
            var corProducao = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corAppStatusProducao));
            ColoreCabecario(corProducao);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.Window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corAppStatusProducao30)));
            }
        }

        /// <summary>
        /// Same as the production version, using the stop color resources.
        /// </summary>
        private void ColoreCabecarioParada()
        {
            var corParada = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corAppStatusParada));
            ColoreCabecario(corParada);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.Window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corAppStatusParada30)));
            }
        }

        /// <summary>
        /// Same as the production version, using the inactive color resources, applied when the
        /// chronometer is finished.
        /// </summary>
        private void ColoreCabecarioInativo()
        {
            var corInativa = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corAppStatusInativo));
            ColoreCabecario(corInativa);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.Window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corAppStatusInativo30)));
            }
        }

        /// <summary>
        /// Toolbar, summary area, collapsing layout and its scrim get the same color, so the header
        /// looks the same whether expanded or collapsed.
        /// </summary>
        private void ColoreCabecario(Android.Graphics.Color cor)
        {
            _toolbar.SetBackgroundColor(cor);
            _layoutSumario.SetBackgroundColor(cor);

            _collapsingLayout.SetBackgroundColor(cor);
            // The content scrim is what the collapsing layout draws once collapsed, so it must
            // match the background.
            _collapsingLayout.ContentScrim = new ColorDrawable(cor);
        }

        /// <summary>
        /// The parameter is a chronometer Base in the ElapsedRealtime timebase, not a duration;
        /// passing the current ElapsedRealtime shows 00:00. Borders use the started color with a
        /// stroke width of 6 pixels.
        /// </summary>
        private void ExibeCronometroTrabalhoNormal(long tempoDecorridoMilisegundos)
        {
            // Atualiza bordar dos indicadores
            _shapeCirculoCronometro.SetStroke(6, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corBorderIniciado)));
            _shapeCirculoProducao.SetStroke(6, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corBorderIniciado)));

            // Inicia Cronometro
            _cronometro.Base = tempoDecorridoMilisegundos;

            // Atualiza o cronometro
            _cronometro.Start();

            // Atualiza a cor do cabecario
            ColoreCabecarioProducao();
        }

        /// <summary>
        /// Same as the production version, but with the paused border color and the stop header
        /// colors.
        /// </summary>
        private void ExibeCronometroParada(long tempoDecorridoMilisegundos)
        {
            // Inicia Cronometro
            _cronometro.Base = tempoDecorridoMilisegundos;

            // Atualiza bordar dos indicadores
            _shapeCirculoCronometro.SetStroke(6, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corBorderPausado)));
            _shapeCirculoProducao.SetStroke(6, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corBorderPausado)));

            // Inicia Cronometro
            _cronometro.Base = tempoDecorridoMilisegundos;

            // Atualiza o cronometro
            _cronometro.Start();

            // Atualiza a cor do cabecario
            ColoreCabecarioParada();
        }

        /// <summary>
        /// Passing the current ElapsedRealtime as Base makes production count from 00:00.
        /// </summary>
        private void IniciaCronometroTrabalhoNormal()
        {
            ExibeCronometroTrabalhoNormal(SystemClock.ElapsedRealtime());
        }

        /// <summary>
        /// Starts stop timing from 00:00 in the same way.
        /// </summary>
        private void IniciaCronometroParada()
        {
            ExibeCronometroParada(SystemClock.ElapsedRealtime());
        }

        /// <summary>
        /// Marks the indicators as ended, stops the chronometer, and moves its Base to now so the
        /// display and CalculaTempoDecorrido both drop to about zero.
        /// </summary>
        private void FinalizaCronometro()
        {
            // Atualiza bordar dos indicadores
            _shapeCirculoCronometro.SetStroke(6, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corBorderEncerrado)));
            _shapeCirculoProducao.SetStroke(6, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.corBorderEncerrado)));

            // Paro o cronometro; depois torno o tempo zero
            _cronometro.Stop();
            // Once stopped, the display is not refreshed, so setting Base here is what shows 00:00
            // after finishing.
            _cronometro.Base = SystemClock.ElapsedRealtime();

            // Atualiza a cor do cabecario
            ColoreCabecarioInativo();
        }

        /// <summary>
        /// Measured from Base rather than read from the display. For example, Base 670000 with
        /// ElapsedRealtime 1000000 returns 330000 ms, also while the chronometer is stopped.
        /// </summary>
        private long CalculaTempoDecorrido()
        {
            return SystemClock.ElapsedRealtime() - _cronometro.Base;
        }

        /// <summary>
        /// Only the stop list request is handled, and only when data came back; resultCode is not
        /// checked.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == ResultadoParada)
            {
                if (data != null)
                {
                    // Without the extra this is -1, and that value is passed to IniciaParada as it
                    // is.
                    var codigoParada = data.GetIntExtra("CodigoParadaKey", -1);
                    var codigoMaterial = data.GetIntExtra("CodigoMaterialKey", -1);

                    // Stops the current count before the view model starts the stop with the
                    // chosen code.
                    _cronometro.Stop();

                    ViewModel.IniciaParada(codigoParada);
                }
            }
        }
        #endregion
    }
}
