using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// One stop of the manual record: the stop tab, and the supplies tab while the chosen stop
    /// takes supplies (the stop tab calls AddInsumo / RemoverInsumo).
    /// </summary>
    [Activity(Label = "@string/titulo_parada", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ParadaInsumoActivity : BaseParadaTabActivity<ParadaInsumoViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_parada_insumo);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { ViewModel.Close(); };

            // The FAB is in the layout before the stop tab looks it up.
            FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo).Click += (sender, args) =>
            {
                ViewModel.InsumoBtnClick();
            };

            PreparaAbas(typeof(BoletimParadaManualEditFragment), typeof(BoletimParadaManualEditViewModel), typeof(BoletimInsumoManualFragment), typeof(BoletimInsumoManualViewModel));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // A stop of a record already sent is only looked at.
            if (!ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor)
            {
                MenuInflater.Inflate(Resource.Menu.edicao_menu, menu);
                menu.FindItem(Resource.Id.menu_excluir).SetVisible(false);
                menu.FindItem(Resource.Id.menu_reenviar).SetVisible(false);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_salvar)
            {
                // The stop tab keeps the typed times and hour meters apart from the stop; they go
                // into it here, the times on the record's date as its fields tab does.
                var abaParada = ViewModel.TabParadaViewModel;
                if (!Validacao.IsHorarioValido(abaParada.HoraInicio) || !Validacao.IsHorarioValido(abaParada.HoraFim))
                {
                    new DialogAlertaAndroid().Abre(AppResource.tituloCamposObrigatorios, Validacao.IsHorarioValido(abaParada.HoraInicio) ? AppResource.mensagemInformeHoraFimValido : AppResource.mensagemInformeHoraInicioValido);
                    return true;
                }
                var data = ApontamentoManualTabViewModel.BoletimApontamento.DataOperacao ?? DateTime.Now;
                ViewModel.BoletimParada.DataHoraIniOperacao = data.Date + TimeSpan.Parse(abaParada.HoraInicio);
                ViewModel.BoletimParada.DataHoraFimOperacao = data.Date + TimeSpan.Parse(abaParada.HoraFim);
                // The record's hours worked subtract each stop's duration under the clock rule.
                ViewModel.BoletimParada.QtdDuracao = CalculadoraTempo.CalculaQuantidadeDeHorasTotais(ViewModel.BoletimParada.DataHoraIniOperacao.Value, ViewModel.BoletimParada.DataHoraFimOperacao.Value);
                ViewModel.BoletimParada.HorimetroInicio = abaParada.HorimetroInicio;
                ViewModel.BoletimParada.HorimetroFim = abaParada.HorimetroFim;
                // A stop without supplies gets a list of its own on the supplies tab; as on the
                // start/stop stop, that list becomes the stop's.
                if (ViewModel.TabInsumoViewModel != null && ViewModel.TabInsumoViewModel.BoletinsInsumo != null && ViewModel.TabInsumoViewModel.BoletinsInsumo.Count > 0)
                {
                    ViewModel.BoletimParada.ListaBoletinsInsumo = ViewModel.TabInsumoViewModel.BoletinsInsumo;
                }

                // The view models edit the stop in place but leave it out of the record's list:
                // a new stop is added to it, an edited one (a copy made for this screen) takes
                // its old place.
                var boletinsParada = ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada;
                if (ViewModel.PosicaoBoletimParada.HasValue && ViewModel.PosicaoBoletimParada.Value >= 0)
                {
                    boletinsParada[ViewModel.PosicaoBoletimParada.Value] = ViewModel.BoletimParada;
                }
                else
                {
                    boletinsParada.Add(ViewModel.BoletimParada);
                }
                ViewModel.Close();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
