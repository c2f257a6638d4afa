/*
 * Declares one read-write string property, FiltroPesquisa, for implementing types to provide.
 */
using MvvmCross.Core.ViewModels;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public interface IViewModelPesquisa
    {
        string FiltroPesquisa { get; set; }
    }
}
