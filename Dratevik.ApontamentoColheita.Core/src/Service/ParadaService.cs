/*
 * Wraps a ParadaDao created in the constructor. The two list methods pass the equipment family
 * code straight to it, and FiltraAgrupamentos narrows a list of groups, such as the one
 * ListaParadasAgrupadas returns, by a search text. Filtering builds new groups, so the input list
 * and its groups are left unchanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    /// <summary>
    /// Service over stoppages, listed or grouped by equipment family.
    /// </summary>
    public class ParadaService : BaseService<Parada, ParadaEntity>
    {
        public ParadaService()
        {
            // The casts in the other methods rely on _dao being this ParadaDao.
            _dao = new ParadaDao();
        }

        public IList<Parada> ListarPorFamiliaEquip(int codigoFamiliaEquipamento)
        {
            return ((ParadaDao)_dao).ListarPorFamiliaEquip(codigoFamiliaEquipamento);
        }

        public IList<AgrupamentoParada> ListaParadasAgrupadas(int codigoFamiliaEquipamento)
        {
            return ((ParadaDao)_dao).ListaParadasAgrupadas(codigoFamiliaEquipamento);
        }

        /// <summary>
        /// Matches the filter in the descriptions whatever its case; empty groups are dropped and labels kept.
        /// </summary>
        public IList<AgrupamentoParada> FiltraAgrupamentos(IList<AgrupamentoParada> listaAgrupamento, string filtro)
        {
            var agrupamentosFiltrados = new List<AgrupamentoParada>();

            foreach (AgrupamentoParada agrupamento in listaAgrupamento)
            {
                string agrupador = agrupamento.Agrupador;
                // A null filter, or a stoppage with a null description, throws here. An empty
                // filter matches every stoppage, so each non-empty group is copied whole.
                List<Parada> paradas = agrupamento.Where(p => p.DescricaoParada.ToLower().Contains(filtro.ToLower())).ToList();
               
                if (paradas != null && paradas.Count > 0)
                {
                    var agrupamentoFiltrado = new AgrupamentoParada();
                    // Matching stoppages keep their original order in the new group.
                    agrupamentoFiltrado.AddRange(paradas);
                    agrupamentoFiltrado.Agrupador = agrupador;
                    agrupamentosFiltrados.Add(agrupamentoFiltrado);
                }
            }

            return agrupamentosFiltrados;
        }
    }
}
