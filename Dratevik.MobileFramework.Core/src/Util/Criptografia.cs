/*
 * Provides one lazily created shared instance holding a platform-specific ICriptografia, assigned
 * through the write-only CriptografiaNativa property.
 */
namespace Dratevik.MobileFramework.Core.Util
{
    public partial class Criptografia : ICriptografia
    {
        private ICriptografia _criptografiaNativa;
        private static Criptografia instance;

        public ICriptografia CriptografiaNativa
        {
            set { _criptografiaNativa = value; }
        }

        public static Criptografia Instance
        {
            get
            {
                if (instance == null) { instance = new Criptografia(); }
                return instance;
            }
        }

        /// <summary>
        /// Being private, the constructor leaves Instance as the only way to obtain an object.
        /// </summary>
        private Criptografia()
        {

        }
    }
}
