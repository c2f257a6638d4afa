/*
 * Contract every stored domain object meets: it reports its key for lookup, update and delete.
 */
namespace Dratevik.MobileFramework.Core.Modelo.POCO
{
    public interface IPOCO
    {
        object GetCodigo();
    }
}
