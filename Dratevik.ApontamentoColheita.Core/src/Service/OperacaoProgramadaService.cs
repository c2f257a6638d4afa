/*
 * Groups and filters scheduled harvest operations for display, with every query handed to the DAO
 * that the constructor stores in the inherited _dao field. AgrupaTalhoes and Agrupa use the
 * selected grouping to pick one DAO listing. FiltraAgrupamentosPorEquipamento does the same but
 * limits the listing to the equipment's operation front, then passes the groups through a DAO
 * filter on the equipment family. The other Filtra methods work in memory on groups already built:
 * each keeps only the matching operations of a group, copies its Agrupador label onto a new group
 * and drops groups left empty, so their results can be fed into one another.
 * ExistemOperacoesNoBancoLocal only reads a preference flag that OrdemServicoService sets after a
 * database download.
 */
using System.Linq;
using MoreLinq;
using System.Collections.Generic;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Platform;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Plugin.Connectivity;
using Dratevik.ApontamentoColheita.Core.Resources;
using System;

namespace Dratevik.ApontamentoColheita.Core.Service
{
	public class OperacaoProgramadaService : BaseService<OperacaoProgramada, OperacaoProgramadaEntity>
	{
		public OperacaoProgramadaService ()
		{
			// Every method casts _dao back to OperacaoProgramadaDao, so this assignment must stay
			// of that type or each call fails with an InvalidCastException.
			_dao = new OperacaoProgramadaDao ();
		}

		public IList<AgrupamentoTalhao> AgrupaTalhoes (AgrupamentoTalhaoType filtroAgrupador)
		{
			var operacaoprogramadaDao = ((OperacaoProgramadaDao)_dao);

			switch (filtroAgrupador) {
			case AgrupamentoTalhaoType.Regiao:
				return operacaoprogramadaDao.ListaTalhoesAgrupadosPorRegiao ();
		
			case AgrupamentoTalhaoType.Projeto:
				return operacaoprogramadaDao.ListaTalhoesAgrupadosPorProjeto ();

			// Any enum value not listed above falls back to the grouping by region, so the caller
			// always gets a list.
			default:
				return operacaoprogramadaDao.ListaTalhoesAgrupadosPorRegiao ();
			}
		}

		public IList<AgrupamentoOperacoesProgramadas> Agrupa (AgrupamentoOperacaoType filtroAgrupador)
		{
			var operacaoprogramadaDao = ((OperacaoProgramadaDao)_dao);
			var idUsuario = SessaoUsuario<Usuario>.Usuario.Codigo;

			switch (filtroAgrupador) {
			case AgrupamentoOperacaoType.OrdemServico:
				return operacaoprogramadaDao.ListaAgrupamentosPorOrdemServico ();

			case AgrupamentoOperacaoType.Talhao:
				return operacaoprogramadaDao.ListaAgrupamentosPorTalhao ();
			case AgrupamentoOperacaoType.Operacao:
				return operacaoprogramadaDao.ListaAgrupamentosPorOperacao ();

			case AgrupamentoOperacaoType.Atividade:
				return operacaoprogramadaDao.ListaAgrupamentosPorAtividade ();

            // Like the other Agrupa queries, this one takes no operation-front code, so it covers
            // everything the DAO returns.
            case AgrupamentoOperacaoType.Responsavel:
                return operacaoprogramadaDao.ListaAgrupamentosPorUsarioResponsavel();
            // An unlisted grouping falls back to the grouping by service order.
            default:
                return operacaoprogramadaDao.ListaAgrupamentosPorOrdemServico();
			}
		}

		public bool ExistemOperacoesNoBancoLocal ()
		{
			return Mvx.Resolve<IControlePreferencias> ().GetInformacaoBooleana ("IsExisteOperacoesLocais");
		}

		public IList<AgrupamentoOperacoesProgramadas> FiltraAgrupamentosPorTalhao (IList<AgrupamentoOperacoesProgramadas> listaSemFiltro, Talhao FiltroTalhao)
		{
			var listaFilto = new List<AgrupamentoOperacoesProgramadas> ();
			foreach (AgrupamentoOperacoesProgramadas agrupamento in listaSemFiltro) {
				string agrupador = agrupamento.Agrupador;
				// An operation is kept only when region, project and plot all match the filter;
				// for example, the same plot code in another project is rejected.
				var operacoes = agrupamento.Where (o => o.Regiao.Equals (FiltroTalhao.Regiao) && 
				                o.Projeto.Equals (FiltroTalhao.Projeto) && 
				                o.Talhao.Equals (FiltroTalhao.Codigo)).ToList ();

				// Groups with no matching operation are left out, so the result can have fewer
				// groups than the input.
				if (operacoes != null && operacoes.Count > 0) {
					var agrupamentoFiltrado = new AgrupamentoOperacoesProgramadas ();
					foreach (OperacaoProgramada op in operacoes) {
						agrupamentoFiltrado.Add (op);
					}
					// The original label is copied so the filtered group still shows under the
					// same header.
					agrupamentoFiltrado.Agrupador = agrupador;
					listaFilto.Add (agrupamentoFiltrado);
				}
			}

			return listaFilto;
		}

		public IList<AgrupamentoOperacoesProgramadas> FiltraAgrupamentosPorEquipamento (AgrupamentoOperacaoType filtroAgrupador, Equipamento filtroEquipamento)
		{
			IList<AgrupamentoOperacoesProgramadas> listaAgrupamentoSemFiltro;
			var operacaoprogramadaDao = ((OperacaoProgramadaDao)_dao);
			var idUsuario = SessaoUsuario<Usuario>.Usuario.Codigo;

			switch (filtroAgrupador) {

			case AgrupamentoOperacaoType.Talhao:
				// Each listing here is limited to the equipment's CodigoFrenteOperacao, unlike the
				// parameterless calls in Agrupa.
				listaAgrupamentoSemFiltro = operacaoprogramadaDao.ListaAgrupamentosPorTalhao (filtroEquipamento.CodigoFrenteOperacao);
				break;

			case AgrupamentoOperacaoType.Operacao:
				listaAgrupamentoSemFiltro = operacaoprogramadaDao.ListaAgrupamentosPorOperacao (filtroEquipamento.CodigoFrenteOperacao);
				break;

			case AgrupamentoOperacaoType.Atividade:
				listaAgrupamentoSemFiltro = operacaoprogramadaDao.ListaAgrupamentosPorAtividade (filtroEquipamento.CodigoFrenteOperacao);
				break;

            case AgrupamentoOperacaoType.Responsavel:
                // This is the only branch whose listing is not limited to the operation front, so
                // for it only the family filter below narrows the result.
                listaAgrupamentoSemFiltro = operacaoprogramadaDao.ListaAgrupamentosPorUsarioResponsavel();
                break;

            // Service order and any unlisted grouping share the same front-limited query.
            case AgrupamentoOperacaoType.OrdemServico:
            default:
				listaAgrupamentoSemFiltro = operacaoprogramadaDao.ListaAgrupamentosPorOrdemServico (filtroEquipamento.CodigoFrenteOperacao);
				break;
			}

			// The family filter runs after grouping, on the groups the DAO produced above.
			listaAgrupamentoSemFiltro = operacaoprogramadaDao.FiltrarOperacoesParametroEquipamento (listaAgrupamentoSemFiltro, filtroEquipamento.CodigoFamiliaEquipamento);

			return listaAgrupamentoSemFiltro;
		}

		public IList<AgrupamentoOperacoesProgramadas> FiltraAgrupamentosPorTurno (IList<AgrupamentoOperacoesProgramadas> listaSemFiltro, Turno filtroTurno)
		{
			var listaFilto = new List<AgrupamentoOperacoesProgramadas> ();
			// The shifts are loaded once and reused for every group in the loop.
			var turnos = new TurnoService ().Listar ();
			foreach (AgrupamentoOperacoesProgramadas agrupamento in listaSemFiltro) {
				string agrupador = agrupamento.Agrupador;
				// Operations and shifts are joined on supplier code, and an operation is kept when
				// a joined shift has the filter's Codigo. If two shifts share both the supplier
				// code and that Codigo, the operation appears twice.
				var operacoes = (from operacao in agrupamento
				                 join turno in turnos on operacao.CodigoFornecedor equals turno.CodigoFornecedor
				                 select new {
				operacao,
				turno
			}).Where (a => a.turno.Codigo == filtroTurno.Codigo).Select (a => a.operacao);

				// operacoes is a deferred query, so Count() and the foreach below each run the
				// join again.
				if (operacoes != null && operacoes.Count () > 0) {
					var agrupamentoFiltrado = new AgrupamentoOperacoesProgramadas ();
					foreach (OperacaoProgramada op in operacoes) {
						agrupamentoFiltrado.Add (op);
					}
					agrupamentoFiltrado.Agrupador = agrupador;
					listaFilto.Add (agrupamentoFiltrado);
				}
			}

			return listaFilto;
		}

		public IList<AgrupamentoOperacoesProgramadas> FiltraAgrupamentosPorPesquisaUsuario (IList<AgrupamentoOperacoesProgramadas> listaAgrupamentoSemFiltro, string filtroPesquisa)
		{
			var listaAgrupamentoFiltrado = new List<AgrupamentoOperacoesProgramadas> ();
			new TurnoService ().Listar ();
			// Lowering the search text once and each field on comparison makes the match
			// case-insensitive.
			filtroPesquisa = filtroPesquisa.ToLower ();
			foreach (AgrupamentoOperacoesProgramadas agrupamento in listaAgrupamentoSemFiltro) {
				string agrupador = agrupamento.Agrupador;
				// An operation with no planned date matches on its text fields only.
				var operacoes = agrupamento.Where (o => o.Local.ToLower ().Contains (filtroPesquisa) || o.DescricaoOperacao.ToLower ().Contains (filtroPesquisa) || (o.DataPrevista.HasValue && o.DataPrevista.Value.ToString ("dd/MM/yyyy").Contains (filtroPesquisa)));

				if (operacoes != null && operacoes.Count () > 0) {
					var agrupamentoFiltrado = new AgrupamentoOperacoesProgramadas ();
					foreach (OperacaoProgramada op in operacoes) {
						agrupamentoFiltrado.Add (op);
					}
					agrupamentoFiltrado.Agrupador = agrupador;
					listaAgrupamentoFiltrado.Add (agrupamentoFiltrado);
				}
			}

			return listaAgrupamentoFiltrado;
		}
	}
}
