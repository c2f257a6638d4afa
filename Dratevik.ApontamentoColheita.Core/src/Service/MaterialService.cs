/*
 * Reads materials through MaterialDao and adds to the base service one list query keyed by a stop
 * code.
 */
using System.Collections.Generic;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class MaterialService : BaseService<Material, MaterialEntity>
    {
        public MaterialService() : base()
        {
            _dao = new MaterialDao();
        }

        /// <summary>
        /// codigoParada may be null and is handed to the DAO unchanged.
        /// </summary>
        public IList<Material> Listar(int? codigoParada)
        {
             return ((MaterialDao)_dao).Listar(codigoParada);
        }
    }
}
