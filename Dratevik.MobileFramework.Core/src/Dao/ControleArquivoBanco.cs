/*
 * Exposes one shared instance that forwards database-file operations to a platform-specific
 * implementation assigned through ControleNativo. ControleNativo must be set before Path or
 * SubstituiBancoDeDados is used, since both read _controleNativo, which starts null.
 */
namespace Dratevik.MobileFramework.Core.Dao
{
    public class ControleArquivoBanco : IControleArquivoBanco
    {
        private IControleArquivoBanco _controleNativo;
        private static ControleArquivoBanco instance;

        public IControleArquivoBanco ControleNativo
        {
            set { _controleNativo = value; }
        }

        public static ControleArquivoBanco Instance
        {
            get
            {
                // Created lazily on first access, with no locking between threads.
                if (instance == null) { instance = new ControleArquivoBanco(); }
                return instance;
            }
        }

        public static string NomeArquivoSqlite;

        public string Path { get { return _controleNativo.Path; } }

        private ControleArquivoBanco()
        {

        }

        public void SubstituiBancoDeDados(byte[] bancoSqlite)
        {
            _controleNativo.SubstituiBancoDeDados(bancoSqlite);

        }
    }
}
