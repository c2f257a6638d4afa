/*
 * Maps Funcionario between the model, with nullable DateTime start and end dates, and the entity,
 * which stores those dates as text. Reading parses non-blank text with the invariant culture.
 * Writing formats present dates as "yyyy-MM-dd HH:mm:ss", the same pattern the other converters in
 * this folder use. Codigo, CodigoFrenteOperacao, CodigoAssocFrenteOperFuncio and Nome are copied
 * unchanged.
 */
using System;
using Dratevik.MobileFramework.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using System.Globalization;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class FuncionarioConverter : IConverter<Funcionario, FuncionarioEntity>
    {
        public Funcionario EntityToPOCO(FuncionarioEntity input)
        {
            Funcionario funcionario = new Funcionario()
            {
                Codigo = input.Codigo,
                CodigoFrenteOperacao = input.CodigoFrenteOperacao,
                CodigoAssocFrenteOperFuncio = input.CodigoAssocFrenteOperFuncio,
                Nome = input.Nome
            };

            // Blank or null text leaves DataInicio unset. Text that is present but not a parseable
            // date makes DateTime.Parse throw.
            if (!string.IsNullOrWhiteSpace(input.DataInicio))
            {
                funcionario.DataInicio = DateTime.Parse(input.DataInicio, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrWhiteSpace(input.DataFim))
            {
                funcionario.DataFim = DateTime.Parse(input.DataFim, CultureInfo.InvariantCulture);
            }

            return funcionario;
        }

        public FuncionarioEntity POCOToEntity(Funcionario input)
        {
            FuncionarioEntity funcionario = new FuncionarioEntity()
            {
                Codigo = input.Codigo,
                CodigoFrenteOperacao = input.CodigoFrenteOperacao,
                CodigoAssocFrenteOperFuncio = input.CodigoAssocFrenteOperFuncio,
                Nome = input.Nome
            };

            // Only set dates are formatted; a null DataFim leaves the entity's DataFim at its
            // default, for example for an open-ended assignment.
            if (input.DataInicio.HasValue)
            {
                funcionario.DataInicio = input.DataInicio.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            if (input.DataFim.HasValue)
            {
                funcionario.DataFim = input.DataFim.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return funcionario;

        }
    }
}
