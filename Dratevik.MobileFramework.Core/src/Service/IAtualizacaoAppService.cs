namespace Dratevik.MobileFramework.Core.Service
{
    public interface IAtualizacaoAppService
    {
        /// <summary>
        /// Downloads and applies an app package with the given file name for the given namespace.
        /// </summary>
        void BaixaAtualiza(string nomeArquivoAPK, string nameSpace);
    }
}
