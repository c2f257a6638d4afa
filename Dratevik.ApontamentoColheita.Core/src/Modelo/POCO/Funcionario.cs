/*
 * Holds an employee linked to an operation front, with optional validity dates; Descricao and
 * ToString both return Nome. Equals and GetHashCode both depend on whether Codigo is set, so two
 * instances with Codigo 7 are equal and produce the same hash.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
    public class Funcionario : BasePOCO
    {
		[Codigo]
        public int? Codigo { get; set; }
		
		public int CodigoFrenteOperacao { get; set; }

		public int CodigoAssocFrenteOperFuncio { get; set; }

		public string Nome { get; set; }
		
		public DateTime? DataInicio { get; set; }

		public DateTime? DataFim { get; set; }

        public string Descricao
        {
            get { return Nome; }
        }

		public override string ToString()
		{
			return Nome;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false; // se não temos a propriedade, nem do mesmo tipo, não são iguais.
			}

			Funcionario funcionario = (Funcionario)obj;
			// Only this instance's Codigo is checked. When it is null, base.Equals decides, even
			// if the other employee has a Codigo.
			if (Codigo.HasValue)
			{
				if (Codigo.Equals(funcionario.Codigo))
				{
					return true;
				}
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			if (Codigo.HasValue) 
			{
				return Codigo.GetHashCode();
			}
			return base.GetHashCode();
		}
	}
}
