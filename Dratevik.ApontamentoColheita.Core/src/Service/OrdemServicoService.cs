/*
 * Lists the service orders that the hub offers and downloads a SQLite database built for the
 * chosen orders. BaixaOrdensServico fetches it as a base64 string, stores the string in
 * preferences, saves the orders through the DAO and then hands the decoded bytes to
 * SalvaBancoDeDados. That method keeps the local users across the file swap and sets the flags
 * that OperacaoProgramadaService and IsDownloadHabilitado read.
 */
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Plugin.Connectivity;
using Dratevik.ApontamentoColheita.Core.Resources;

namespace Dratevik.ApontamentoColheita.Core.Service
{
	public class OrdemServicoService
	{
		private IHubService _hubService;
		private OrdemServicoDao _dao;
		private IControlePreferencias _controlePreferencias;
		private UsuarioService _usuarioService;
		private UsuarioConverter _usuarioConverter;

		public OrdemServicoService ()
		{
			_dao = new OrdemServicoDao ();
			_hubService = Mvx.Resolve<IHubService> ();
			_controlePreferencias = Mvx.Resolve<IControlePreferencias> ();
			_usuarioService = new UsuarioService ();
			_usuarioConverter = new UsuarioConverter ();
		}

		public IList<OrdemServico> Listar ()
		{
			// Orders are sorted by Codigo so the selection list has a fixed order.
			return _hubService.ListaOrdensServicoParaSelecao ()
				.OrderBy (os => os.Codigo).ToList ();
		}

		public void BaixaOrdensServico (IList<OrdemServico> ordensServico)
		{		
			try {
				var stringBancoDeDados = _hubService.BaixaBancoDeDados (ordensServico);
				// Decoding comes first, so a malformed string throws FormatException before any
				// preference or order is saved.
				var bancoDeDadosEmBytes = Convert.FromBase64String (stringBancoDeDados);
                _controlePreferencias.ArmazenaInformacao("StringBancoSqlite", stringBancoDeDados);
                _dao.Salvar(ordensServico);
				SalvaBancoDeDados (bancoDeDadosEmBytes);
			} catch (Exception ex) {
				throw ex;
			}
		}

		public void SalvaBancoDeDados (byte[] bancoDeDadosEmBytes)
		{
			try {
				// Users are read from the current database before it is replaced, then converted
				// and saved again below, so the user table survives the swap.
				var usuarios = _usuarioService.GetUsuarios ();
				ControleArquivoBanco.Instance.SubstituiBancoDeDados (bancoDeDadosEmBytes);
				_controlePreferencias.ArmazenaInformacao ("IsExisteOperacoesLocais", true);
				// Clearing this flag turns downloading back on in IsDownloadHabilitado.
				_controlePreferencias.ArmazenaInformacao ("IsApontamentoPendente", false);
				if (usuarios != null) {
					foreach (var item in usuarios) {
						_usuarioService.Salvar (_usuarioConverter.EntityToPOCO (item));
					}
				}
			} catch (Exception ex) {
				throw ex;
			}
		}

		public bool IsDownloadHabilitado ()
		{
			// Downloading is allowed only while no apontamento is marked as pending.
			return !_controlePreferencias.GetInformacaoBooleana ("IsApontamentoPendente");
		}
	}
}
