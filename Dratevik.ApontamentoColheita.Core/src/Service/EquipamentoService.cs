/*
 * Reads equipment through EquipamentoDao, either as plain lists or grouped by family for an
 * operating front. Grouped results can be filtered by an operation parameter in the DAO or by a
 * text match done in memory.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using System.Linq;
using System;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class EquipamentoService : BaseService<Equipamento, EquipamentoEntity>
    {
        public EquipamentoService() : base()
        {
            _dao = new EquipamentoDao();
        }

        /// <summary>
        /// Uses the current date and time as the reference date for the grouping query.
        /// </summary>
        public IList<AgrupamentoEquipamento> ListaAgrupadosPorFamilia(int codigoFrente)
        {
            var usuario = SessaoUsuario<Usuario>.Usuario;
            return ((EquipamentoDao)_dao).ListaAgrupadosPorFamilia(codigoFrente, DateTime.Now);
        }

        public IList<AgrupamentoEquipamento> ListaAgrupadosPorFamilia(int codigoFrente, DateTime data)
        {
            var usuario = SessaoUsuario<Usuario>.Usuario;
            return ((EquipamentoDao)_dao).ListaAgrupadosPorFamilia(codigoFrente, data);
        }

        public IList<Equipamento> Listar(int codigoFrenteOperacao)
        {
            var equipamentoDao = _dao as EquipamentoDao;
            return equipamentoDao.Listar(codigoFrenteOperacao);
        }

        public IList<AgrupamentoEquipamento> FiltrarEquipamentosParametro(IList<AgrupamentoEquipamento> agrupamentos, int cdOperacaoProgramadaCol)
        {
            var equipamentoDao = _dao as EquipamentoDao;            
            return  equipamentoDao.FiltrarEquipamentosParametro(agrupamentos, cdOperacaoProgramadaCol);            
        }

        /// <summary>
        /// Builds new groups holding only the equipment whose Descricao contains filtro, ignoring
        /// case. Each new group keeps its Agrupador, groups left empty are dropped, and the input
        /// groups are not changed. An empty filtro keeps every item. Example: filtro "tr" on group
        /// A {Trator, Colhedora} and group B {Caminhão} yields only group A {Trator}.
        /// </summary>
        public IList<AgrupamentoEquipamento> FiltraEquipamentosAgrupados(IList<AgrupamentoEquipamento> agrupamentos, string filtro)
        {
            var novosAgrupamentos = new List<AgrupamentoEquipamento>();

            foreach (var agrupamento in agrupamentos)
            {
                // filtro and each Descricao must be non-null, because ToLower is called on them.
                var equipamentosFiltrados = agrupamento.Where(x => x.Descricao.ToLower().Contains(filtro.ToLower()));

                if (equipamentosFiltrados.Count() > 0)
                {
                    var novoAgrupamento = new AgrupamentoEquipamento();
                    novoAgrupamento.AddRange(equipamentosFiltrados);
                    novoAgrupamento.Agrupador = agrupamento.Agrupador;
                    novosAgrupamentos.Add(novoAgrupamento);
                }
            }

            return novosAgrupamentos;
        }

    }
}
