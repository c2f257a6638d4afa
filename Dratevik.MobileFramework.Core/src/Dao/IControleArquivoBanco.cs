/*
 * Gives the SQLite file path BaseDao opens and replaces the database from raw bytes.
 */
namespace Dratevik.MobileFramework.Core.Dao
{
    public interface IControleArquivoBanco
    {
        string Path { get; }
        void SubstituiBancoDeDados(byte[] bancoSqlite);
    }
}
