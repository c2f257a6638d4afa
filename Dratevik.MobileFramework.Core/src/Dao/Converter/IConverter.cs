/*
 * Two-way mapping between a domain object and its stored row, used by BaseDao on every read and
 * write.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Entities;

namespace Dratevik.MobileFramework.Core.Dao.Converter
{
    public interface IConverter<POCO, Entity> where POCO : IPOCO where Entity : IEntity
    {
        Entity POCOToEntity(POCO input);
        POCO EntityToPOCO(Entity input);
    }
}
