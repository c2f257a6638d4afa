namespace Dratevik.MobileFramework.Core.Util
{
    public partial class Criptografia
    {
        /// <summary>
        /// Forwards to the native implementation, which must be assigned first.
        /// </summary>
        public string Criptografa(string texto)
        {
            return _criptografiaNativa.Criptografa(texto);
        }

        public string Descriptografa(string textoCriptografado)
        {
            return _criptografiaNativa.Descriptografa(textoCriptografado);
        }
    }
}
