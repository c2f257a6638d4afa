/*
 * Copies Usuario to and from UsuarioEntity field by field. Lingua, Codigo, Login, Senha, Nome and
 * CodigoFuncionario keep their names. The two flags are renamed: IsConfig and IsLider on the
 * entity become FlagConfig and FlagLider on the model.
 */
using System;
using Dratevik.MobileFramework.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class UsuarioConverter : IConverter<Usuario, UsuarioEntity>
    {
        public Usuario EntityToPOCO(UsuarioEntity input)
        {
            // Senha is passed along exactly as stored, with no transformation in either direction.
            Usuario usuario = new Usuario()
            {
                Lingua = input.Lingua,
                Codigo = input.Codigo,
                Login = input.Login,
                Senha = input.Senha,
                Nome = input.Nome,
                FlagConfig = input.IsConfig,
                FlagLider = input.IsLider,
                CodigoFuncionario = input.CodigoFuncionario
            };

            return usuario;
        }

        /// <summary>
        /// The flag renames here mirror EntityToPOCO, so a round trip keeps every value.
        /// </summary>
        public UsuarioEntity POCOToEntity(Usuario input)
        {
            UsuarioEntity usuario = new UsuarioEntity()
            {
                Lingua = input.Lingua,
                Codigo = input.Codigo,
                Login = input.Login,
                Senha = input.Senha,
                Nome = input.Nome,
                IsConfig = input.FlagConfig,
                IsLider = input.FlagLider,
                CodigoFuncionario = input.CodigoFuncionario
            };

            return usuario;
        }
    }
}
