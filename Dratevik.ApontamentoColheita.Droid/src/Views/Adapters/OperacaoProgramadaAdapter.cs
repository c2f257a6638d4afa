/*
 * Expandable list adapter whose child rows each show one OperacaoProgramada. After the base class
 * builds the row, GetChildView picks a status icon from the completion flag and the
 * BoletimColheita records found for the operation. It then fills a progress bar and a percent
 * label from realized over planned production.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.Droid.BindingContext;
using System;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class OperacaoProgramadaAdapter : BaseExpandableListAdapter
    {
        private BoletimColheitaService _boletimColheitaService;

        public OperacaoProgramadaAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            GroupTemplateId = Resource.Layout.operacao_programada_group_item;
            ItemTemplateId = Resource.Layout.operacao_programada_child_item;
            _boletimColheitaService = new BoletimColheitaService();
        }

        protected override LinearLayout GetLayoutChildView(View childView)
        {
            return childView.FindViewById<LinearLayout>(Resource.Id.cl_lista_operacao_programada);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Ceiling for the percentage; higher values are capped so the bar and label stop at
            // 100.
            Decimal prgBarMaxVlr = 100;

            View rootView = base.GetChildView(groupPosition, childPosition, isLastChild, convertView, parent);

            OperacaoProgramada operacaoProgramada = (OperacaoProgramada)GetRawItem(groupPosition, childPosition);

            ImageView ivOperacaoProgramada = rootView.FindViewById<ImageView>(Resource.Id.iv_icone_operacao_programada);

            // Queried on every call, even when the completion flag already decides the icon.
            IList<BoletimColheita> boletins = _boletimColheitaService.BuscaPorOperacaoProgramada(operacaoProgramada.Codigo);

            // Order matters: "S" means done whatever the records; otherwise any record means in
            // progress, and none means not started.
            if (operacaoProgramada.FlagCtoOperacao != null && operacaoProgramada.FlagCtoOperacao.Equals("S"))
            {
                ivOperacaoProgramada.SetImageResource(Resource.Drawable.ic_concluido);
            }
            else if (boletins != null && boletins.Count > 0)
            {
                ivOperacaoProgramada.SetImageResource(Resource.Drawable.ic_em_andamento);
            }
            else
            {
                ivOperacaoProgramada.SetImageResource(Resource.Drawable.ic_a_realizar);
            }

            ProgressBar pgProgramado = rootView.FindViewById<ProgressBar>(Resource.Id.pg_programado);

            TextView tvProducao = rootView.FindViewById<TextView>(Resource.Id.tv_producao);


            if (operacaoProgramada.ProducaoPrevista != null && operacaoProgramada.ProducaoRealizada != null)
            {
                // A planned value of 0 or less gives 0 instead of dividing.
                Decimal? prgValorParcial = operacaoProgramada.ProducaoPrevista > 0 ? operacaoProgramada.ProducaoRealizada / operacaoProgramada.ProducaoPrevista : 0;

                // Rounding to two places before scaling makes the percent a whole number, e.g.
                // 37/120 = 0.30833 → 0.31 → 31%; Math.Round rounds midpoints to even, so 0.125
                // becomes 0.12.
                prgValorParcial = Math.Round(prgValorParcial.Value, 2);

                prgValorParcial = prgValorParcial * prgBarMaxVlr;

                // Over-production is capped, e.g. 150 realized of 100 planned shows 100%.
                if (prgValorParcial > prgBarMaxVlr)
                {
                    prgValorParcial = prgBarMaxVlr;
                }

                pgProgramado.Progress = Convert.ToInt32(prgValorParcial);

                tvProducao.Text = Convert.ToInt32(prgValorParcial).ToString() + "%";
            }
            else
            {
                // If either value is missing, the bar and label are reset, which also clears a
                // recycled row.
                pgProgramado.Progress = 0;

                tvProducao.Text = "0%";
            }
            return rootView;
        }
    }
}
