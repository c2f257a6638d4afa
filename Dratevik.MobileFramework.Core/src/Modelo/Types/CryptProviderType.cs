/*
 * Lists four symmetric encryption algorithms as selectable options.
 */
namespace Dratevik.MobileFramework.Core.Modelo.Types
{
    public enum CryptProviderType
    {
        RijndaelManaged,
        RC2,
        DES,
        TripleDES
    }
}
