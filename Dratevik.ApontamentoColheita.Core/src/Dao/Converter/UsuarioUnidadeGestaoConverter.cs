/*
 * Copies Codigo, CodigoUnidadeGestao and CodigoUsuario between UsuarioUnidadeGestao and its entity
 * unchanged, so each direction undoes the other.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class UsuarioUnidadeGestaoConverter : IConverter<UsuarioUnidadeGestao, UsuarioUnidadeGestaoEntity>
    {
        public UsuarioUnidadeGestao EntityToPOCO(UsuarioUnidadeGestaoEntity input)
        {
            return new UsuarioUnidadeGestao()
            {
                Codigo = input.Codigo,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                CodigoUsuario = input.CodigoUsuario
            };
        }

        /// <summary>
        /// Builds a fresh entity from the three codes. The input object is only read.
        /// </summary>
        public UsuarioUnidadeGestaoEntity POCOToEntity(UsuarioUnidadeGestao input)
        {
            return new UsuarioUnidadeGestaoEntity()
            {
                Codigo = input.Codigo,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                CodigoUsuario = input.CodigoUsuario
            };
        }
    }
}
