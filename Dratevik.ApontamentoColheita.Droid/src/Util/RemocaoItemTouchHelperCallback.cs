/*
 * Swipe-to-delete for a list of BoletimInsumo items. The swipe, drag and drawing behaviour come
 * from SimpleItemTouchHelperCallback. OnSwiped is replaced by a confirmation dialog that removes
 * the item both through BoletimInsumoService and from the view model's list.
 */
namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using Android.Support.V7.Widget;
    using Dratevik.ApontamentoColheita.Core.Dao;
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using Dratevik.ApontamentoColheita.Core.Service;
    using Dratevik.ApontamentoColheita.Core.ViewModels;
    using Dratevik.MobileFramework.Core.Dao;
    using Dratevik.MobileFramework.Droid.Views.Dialogs;
    using MvvmCross.Droid.Support.V7.RecyclerView;
    using System;

    public class RemocaoItemTouchHelperCallback : SimpleItemTouchHelperCallback<BoletimInsumo>
    {
        BoletimInsumoService _service;
        MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerAdapter _adapter;
        InsumoStartStopViewModel _viewModel;

        /// <summary>
        /// The base gets no list and no activity, because this class removes items from the view
        /// model list instead.
        /// </summary>
        public RemocaoItemTouchHelperCallback(MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerAdapter adapter,  InsumoStartStopViewModel viewModel) : base(adapter,null, null)
        {
            _service = new BoletimInsumoService();
            _adapter = adapter;

            _viewModel = viewModel;
            
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int pos)
        {
            var dialogConfirmacao = new DialogConfirmacaoAndroid();
            dialogConfirmacao.SetClickBotaoSim(() =>
            {
                // The item is looked up before RemoveAt, while the adapter position still points
                // at it.
                BoletimInsumo boletimInsumo = _viewModel.ListaBoletinsInsumo[viewHolder.AdapterPosition];
                _service.Remover(boletimInsumo);
                _viewModel.ListaBoletinsInsumo.RemoveAt(viewHolder.AdapterPosition);

            });
            dialogConfirmacao.SetClickBotaoNao(() =>
            {
                dialogConfirmacao.Finaliza();
                // Redraws the swiped row, which otherwise stays pushed off screen after the user
                // declines.
                _adapter.NotifyDataSetChanged();
            });

            dialogConfirmacao.Abre(Android.App.Application.Context.GetText(Dratevik.ApontamentoColheita.Droid.Resource.String.titulo_dialog_aviso).ToUpper(), Android.App.Application.Context.GetText(Dratevik.ApontamentoColheita.Droid.Resource.String.removerInsumoConfirmacao));
        }
    }
}
