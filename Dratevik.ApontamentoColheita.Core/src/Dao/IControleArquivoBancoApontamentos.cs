using Dratevik.MobileFramework.Core.Dao;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    /// <summary>
    /// The database of logs received from another device, which is copied into the main one.
    /// </summary>
    public interface IControleArquivoBancoApontamentos : IControleArquivoBanco
    {
    }
}
