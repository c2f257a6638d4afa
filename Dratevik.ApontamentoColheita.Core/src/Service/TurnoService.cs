/*
 * Service for work shifts that casts _dao back to TurnoDao, either to list by an optional supplier
 * code or to list the shifts of the logged-in user.
 */
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
	public class TurnoService : BaseService<Turno, TurnoEntity>
	{
		public TurnoService ()
		{
			_dao = new TurnoDao ();
		}

		public IList<Turno> Listar (int? codigoFornecedor)
		{
			return ((TurnoDao)_dao).Listar (codigoFornecedor);
		}

		public IList<Turno> ListarTurnosDoUsuarioLogado ()
		{
			return ((TurnoDao)_dao).ListaTurnosDoUsuarioLogado ();
		}
	}
}
