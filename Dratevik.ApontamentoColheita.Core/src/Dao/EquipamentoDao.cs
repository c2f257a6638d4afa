/*
 * Reads equipment rows from the local SQLite database for one operation front, converts them to
 * POCOs and packs them into groups keyed by family description. Grouping can cover all of a
 * front's equipment or only the items whose validity window covers a given date.
 * FiltrarEquipamentosParametro takes such groups and, when a system parameter turns it on, keeps
 * only equipment whose family is linked to a given scheduled operation. Each method opens and
 * disposes its own connection on the path held by BaseDao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Dao;
using MoreLinq;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class EquipamentoDao : BaseDao<Equipamento, EquipamentoEntity>
    {

        public EquipamentoDao()
        {
            // This must be set before any query runs, because Listar and the date-less
            // ListaAgrupadosPorFamilia call EntityToPOCO on it.
            _converter = new EquipamentoConverter();
        }

        /// <summary>
        /// Each row of the front is converted in the order the table query yields it, and a front
        /// with no equipment gives an empty list.
        /// </summary>
        public IList<Equipamento> Listar(int codigoFrenteOperacao)
        {
            var listaEquipamentos = new List<Equipamento>();
            try
            {
                using (var cnn = new SQLiteConnection(_pathSQLite))
                {
                    var entities = cnn.Table<EquipamentoEntity>().Where(o => o.CodigoFrenteOperacao.Equals(codigoFrenteOperacao));
                    foreach (var equipamentoEntity in entities)
                    {
                        listaEquipamentos.Add(_converter.EntityToPOCO(equipamentoEntity));
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return listaEquipamentos;
        }


        /// <summary>
        /// Groups a front's equipment by family description, and an unknown front gives an empty
        /// list.
        /// </summary>
        public IList<AgrupamentoEquipamento> ListaAgrupadosPorFamilia(int codigoFrente)
        {
            List<AgrupamentoEquipamento> listaEquipGroupBy = new List<AgrupamentoEquipamento>();
            try
            {
                using (var cnn = new SQLiteConnection(_pathSQLite))
                {
                    var query = cnn.Table<EquipamentoEntity>().Where(e => e.CodigoFrenteOperacao.Equals(codigoFrente));

                    // DistinctBy runs before grouping and keeps only the first row seen for each
                    // Descricao across the whole front. For example, rows A (Descricao D1, family
                    // F1), B (D1, F2) and C (D2, F2) give the groups F1:[A] and F2:[C]. GroupBy
                    // emits the groups in order of each family's first appearance.
                    foreach (var familia in query.DistinctBy(e => e.Descricao).GroupBy(e => e.DescricaoFamilia))
                    {
                        AgrupamentoEquipamento agrupamento = new AgrupamentoEquipamento();
                        agrupamento.Agrupador = familia.Key;
                        foreach (var equipamento in familia)
                        {
                            agrupamento.Add(base._converter.EntityToPOCO(equipamento));
                        }
                        listaEquipGroupBy.Add(agrupamento);
                    }
                }
                return listaEquipGroupBy;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Does the same grouping as the other overload, but keeps only equipment valid on the
        /// given date: DataInicio on or before it, and DataFim either null or on or after it. An
        /// item that started before the date and has no end is kept, and one that ended the day
        /// before is dropped.
        /// </summary>
        public IList<AgrupamentoEquipamento> ListaAgrupadosPorFamilia(int codigoFrente, DateTime data)
        {
            List<AgrupamentoEquipamento> listaEquipGroupBy = new List<AgrupamentoEquipamento>();
            try
            {
                using (var cnn = new SQLiteConnection(_pathSQLite))
                {
                    // The filter runs in memory over the POCOs from the inherited parameterless
                    // Listar. Every candidate must have DataInicio set, because the cast throws on
                    // a null value.
                    var equipamentos = Listar().Where(e => e.CodigoFrenteOperacao.Equals(codigoFrente) && DateTime.Compare((DateTime) e.DataInicio, data) <= 0 && (e.DataFim == null || DateTime.Compare((DateTime) e.DataFim, data) >= 0));

                    foreach (var familia in equipamentos.DistinctBy(e => e.Descricao).GroupBy(e => e.DescricaoFamilia))
                    {
                        AgrupamentoEquipamento agrupamento = new AgrupamentoEquipamento();
                        agrupamento.Agrupador = familia.Key;
                        foreach (var equipamento in familia)
                        {
                            // The items are already POCOs, so no conversion happens here, unlike
                            // in the other overload.
                            agrupamento.Add(equipamento);
                        }
                        listaEquipGroupBy.Add(agrupamento);
                    }
                }
                return listaEquipGroupBy;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Narrows groups from ListaAgrupadosPorFamilia to the equipment allowed for one scheduled
        /// operation. The filter is active only when the first parameter row named
        /// COL.APONT.FILTRO_EQUIPAMENTO has the value "2". Otherwise the very list passed in is
        /// returned, not a copy.
        /// </summary>
        public IList<AgrupamentoEquipamento> FiltrarEquipamentosParametro(IList<AgrupamentoEquipamento> listaEquips, int cdOperacaoProgramadaCol)
        {
            IList<AgrupamentoEquipamento> listaRetorno = new List<AgrupamentoEquipamento>();
            using (var cnn = new SQLiteConnection(_pathSQLite))
            {
                IList<SisParametroEntity> listaParams = new List<SisParametroEntity>();
                try
                {
                    // A SQLiteException here is swallowed and leaves the list empty, which turns
                    // the filter off.
                    listaParams = cnn.Table<SisParametroEntity>().Where(x => x.Descricao == "COL.APONT.FILTRO_EQUIPAMENTO").ToList();
                }
                catch (SQLiteException e)
                {

                }
                if (listaParams != null && listaParams.Count > 0 && listaParams[0].Valor == "2")
                {
                    TableQuery<AssocFamiliaEquipOpeProgEntity> queryAssocFamiliaEquipOpeProg = cnn.Table<AssocFamiliaEquipOpeProgEntity>();
                    // The associations are loaded into memory once, and every equipment item is
                    // matched against this list.
                    var assocFamilias = queryAssocFamiliaEquipOpeProg.Where(x => x.CodigoOperacaoProgramadaCol == cdOperacaoProgramadaCol).ToList();

                    foreach (var listaEquip in listaEquips)
                    {
                        // Keeps an item when its CodigoFamiliaEquipamento equals that of any
                        // association for the operation. With associations for families 3 and 7,
                        // items of family 7 stay and items of family 5 are dropped.
                        var equips = listaEquip.Where(x => assocFamilias.Any(y => y.CodigoFamiliaEquipamento == x.CodigoFamiliaEquipamento));

                        // Groups left with no allowed equipment are dropped, so the result can
                        // have fewer groups than the input. The lazy query is enumerated here and
                        // again by AddRange.
                        if (equips.Count() > 0)
                        {
                            AgrupamentoEquipamento lista = new AgrupamentoEquipamento();
                            lista.AddRange(equips);
                            // The new group keeps the original family description as its key.
                            lista.Agrupador = listaEquip.Agrupador;
                            listaRetorno.Add(lista);
                        }
                    }
                }
                else
                {
                    listaRetorno = listaEquips;
                }
            }
            return listaRetorno;
        }
    }
}
