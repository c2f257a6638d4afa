/*
 * Holds the app's fixed names and codes: preference file and keys, SQLite file names, package file
 * and namespace, a date pattern and numeric request codes, added to those inherited from
 * Constantes.
 */
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.Util
{
    public class ConstantesColheita : Constantes
    {
        public const string NomeArquivoPreferences = "ColheitaPreferences";
        public const string GrupoDeDispositivo = "COL_ApontamentoBoletim";
        /// <summary>
        /// The pattern is year-first, 24-hour and zero-padded, so text written with it sorts in
        /// time order for four-digit years.
        /// </summary>
        public const string FormatoData = "yyyy-MM-dd HH:mm:ss";
        public const string ExisteOperacoesLocaisKey = "IsExisteOperacoesLocais";
        public const string NomeArquivoBancoOS = "oscolheita.sqlite";
        public const string BancoSqliteEmString = "StringBancoSqlite";
        public const string NomeArquivoApk = "DRATEVIK_ApontamentoColheita.apk";
        public const string Namespace = "com.dratevik.apontamentocolheita";
        public const string NomeArquivoBancoApontamentos = "apontamentoscolheita.sqlite";        
        public const string ExisteApontamentoComUploadPendente = "IsApontamentoPendente";
        public const string ExisteTabelaDeUsuarios = "IsTabelaUsuariosCriada";

        //Códigos de requisição dos serviços
        public const int RequisicaoGetOS = 1;
        public const int RequisicaoGetBanco = 2;
        public const int RequisicaoBaixaAtualizacao = 3;
        public const int RequisicaoEnviaBoletins = 4;
    }
}
