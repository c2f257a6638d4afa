/*
 * Gives data access for user–management-unit links by binding BaseDao to the UsuarioUnidadeGestao
 * model and UsuarioUnidadeGestaoEntity, with UsuarioUnidadeGestaoConverter as its converter.
 */
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class UsuarioUnidadeGestaoDao: BaseDao<Modelo.POCO.UsuarioUnidadeGestao, UsuarioUnidadeGestaoEntity>
    {
        public UsuarioUnidadeGestaoDao()
            : base()
        {
            // Assigned in the constructor body, which runs after base(), so the base constructor
            // cannot use the converter.
            _converter = new UsuarioUnidadeGestaoConverter();

        }
    }
}
