/*
 * Extends IBaseHubService with calls that return OrdemServico and Usuario lists and one that sends
 * a BoletimColheita list.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public interface IHubService : IBaseHubService
    {
        IList<OrdemServico> ListaOrdensServicoParaSelecao();
        IList<Usuario> GetUsuarios();
        /// <summary>
        /// Takes an OrdemServico list and returns a single string result.
        /// </summary>
        string BaixaBancoDeDados(IList<OrdemServico> ordensServico);

        void UploadBoletimColheita(IList<BoletimColheita> listaBoletim);
    }
}
