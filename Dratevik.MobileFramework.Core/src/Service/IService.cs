/*
 * Service-layer operations on stored objects: save as insert or update, remove, look up by an
 * object's own key or a raw key, and list all.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using Dratevik.MobileFramework.Core.Modelo.POCO;
using System.Collections.Generic;

namespace Dratevik.MobileFramework.Core.Service
{
    public interface IService<POCO, Entity> where POCO : IPOCO where Entity : IEntity
    {
        void Salvar(POCO objeto);

        void Remover(POCO objeto);

        POCO BuscaPorCodigo(POCO objeto);

        POCO BuscaPorCodigo(object codigo);

        IList<POCO> Listar();
    }
}
