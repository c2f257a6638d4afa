/*
 * A lazily created single instance that passes the database path and database file replacement
 * through to a native implementation. ControleNativo must be set before Path or
 * SubstituiBancoDeDados is used.
 */
using Dratevik.MobileFramework.Core.Dao;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class ControleArquivoBancoOS :IControleArquivoBanco
    {
        IControleArquivoBanco _controleNativo;

        /// <summary>
        /// Write-only, so the native implementation can be replaced but not read back.
        /// </summary>
        public IControleArquivoBanco ControleNativo
        {
            set
            {
                _controleNativo = value;
            }
        }

		private static ControleArquivoBancoOS _instance;

		
		public static ControleArquivoBancoOS Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ControleArquivoBancoOS();
				}

				return _instance;
			}
		}

        private ControleArquivoBancoOS()
        {
			
		}

        public string Path
        {
            get
            {
                return _controleNativo.Path;
            }
        }

        /// <summary>
        /// Hands the SQLite bytes on unchanged.
        /// </summary>
        public void SubstituiBancoDeDados(byte[] bancoSqlite)
        {
            _controleNativo.SubstituiBancoDeDados(bancoSqlite);
        }
    }
}
