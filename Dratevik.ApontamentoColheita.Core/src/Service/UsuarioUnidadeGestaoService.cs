/*
 * Service for the link between users and management units; its only code is the constructor wiring
 * UsuarioUnidadeGestaoDao, and all other behaviour comes from BaseService.
 */
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class UsuarioUnidadeGestaoService : BaseService<UsuarioUnidadeGestao, UsuarioUnidadeGestaoEntity>
    {
        public UsuarioUnidadeGestaoService()
        {
            _dao = new UsuarioUnidadeGestaoDao();
        }
    }
}
