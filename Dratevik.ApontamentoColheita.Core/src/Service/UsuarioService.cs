/*
 * Handles sign-in and the local user table. Autentica may first refresh the table from the hub
 * through BaixaTabelaDeUsuarios, which resets the table and saves every user. It then looks up the
 * user by login and encrypted password and puts the match into the static SessaoUsuario session.
 * The preference flag IsTabelaUsuariosCriada records that a table has been downloaded at least
 * once.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Platform;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Service
{
	public class UsuarioService : BaseService<Usuario, UsuarioEntity>
	{
		private IControlePreferencias _controlePreferencias;

		public UsuarioService ()
		{
			_dao = new UsuarioDao ();
			_controlePreferencias = Mvx.Resolve<IControlePreferencias> ();
		}

		private void SalvaSessaoUsuario (Usuario usuario)
		{
			// The session is static, so the signed-in user is visible app-wide; Logout clears only
			// this field and leaves the cached login and password in place.
			SessaoUsuario<Usuario>.Usuario = usuario;
			SessaoUsuario<Usuario>.SalvaDadosLoginEmCache (usuario.Login, usuario.Senha);
		}

		public string GetLoginCache ()
		{
			return SessaoUsuario<Usuario>.GetLoginCache ();
		}

		public string GetSenhaCache ()
		{
			return SessaoUsuario<Usuario>.GetSenhaCache ();
		}

		public void Logout ()
		{
			SessaoUsuario<Usuario>.Usuario = null;
		}

		public List<UsuarioEntity> GetUsuarios ()
		{
			return ((UsuarioDao)_dao).getUsuarios ();
		}

		/// <summary>
		/// When connected, the user table is refreshed first; a web failure is tolerated only when
		/// a local table already exists, and any other failure (a hub refusal) aborts with its own
		/// message. Offline, sign-in relies on that stored table.
		/// </summary>
		public bool Autentica (string login, string senha)
		{
			if (CrossConnectivity.Current.IsConnected) {
				try{
					BaixaTabelaDeUsuarios ();
				}catch(System.Net.WebException){
					if (!_controlePreferencias.GetInformacaoBooleana ("IsTabelaUsuariosCriada")) {
						throw new Exception (AppResource.mensagemFalhaConexaoServidor);
					}
				}
			}
			var usuarioDao = ((UsuarioDao)_dao);

			if (_controlePreferencias.GetInformacaoBooleana ("IsTabelaUsuariosCriada")) {
				// The lookup receives the encrypted password, never the plain text.
				string senhaCriptografada = Mvx.Resolve<ICriptografia> ().Criptografa (senha);
				Usuario usuario = usuarioDao.BuscaPorUsuarioSenha (login, senhaCriptografada);

				if (usuario != null) {
					SalvaSessaoUsuario (usuario);
					return true;
				}

				// Wrong credentials return false, and only a missing user table throws.
				return false;
			} else {
				throw new Exception (AppResource.mensagemAlertaFacaLoginOnline);
			}
		}

		public void BaixaTabelaDeUsuarios ()
		{
			var usuarios = Mvx.Resolve<IHubService> ().GetUsuarios ();

			// A null or empty list from the hub throws with the login-failure message. Since that
			// is not a WebException, Autentica lets it propagate even when a local table exists.
			if (usuarios != null && usuarios.Count > 0) {
				// The flag is set before the users are saved, so it stays true even if a save
				// below throws.
				_controlePreferencias.ArmazenaInformacao ("IsTabelaUsuariosCriada", true);
				SalvaUsuariosNoBancoLocal (usuarios);
			} else
				throw new Exception (AppResource.mensagemErroFalhaLogin);
		}

		public void SalvaUsuariosNoBancoLocal (IList<Usuario> usuarios)
		{
			((UsuarioDao)_dao).ReiniciaTabela ();

			try {
				// Each user goes through the inherited Salvar after the table reset above, so
				// users missing from the new list do not remain.
				foreach (Usuario usuario in usuarios) {
					Salvar (usuario);
				}
			} catch (System.Exception ex) {
				throw ex;
			}
		}

		public Usuario BuscaPorCodigoFuncionario (int codigoFuncionario)
		{
			return ((UsuarioDao)_dao).BuscaPorCodigoFuncionario (codigoFuncionario);
		}
	}
}
