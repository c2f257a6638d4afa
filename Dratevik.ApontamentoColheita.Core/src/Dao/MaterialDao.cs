/*
 * Reads material rows from the local SQLite database, scoped to a stoppage code, and returns them
 * as POCOs through the converter set in the constructor. Each method opens and disposes its own
 * connection to the base-class database path. One method lists all materials of a stoppage. The
 * other fetches a single material by material code and stoppage, returning null when none matches.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
using MoreLinq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Material = Dratevik.ApontamentoColheita.Core.Modelo.POCO.Material;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    /// <summary>
    /// DAO referente ao Material
    /// </summary>
    public class MaterialDao : BaseDao<Modelo.POCO.Material, MaterialEntity>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public MaterialDao()
        {
            // Both methods convert the entities they read with this converter, so it must be set
            // before either runs.
            this._converter = new MaterialConverter();
        }

        public IList<Modelo.POCO.Material> Listar(int? codigoParada)
        {
            List<Material> results = new List<Material>();
            try
            {
                using (var conn = new SQLiteConnection(_pathSQLite, true))
                {
                    List<MaterialEntity> materiais = conn.Table<MaterialEntity>().ToList();

                    // Only rows whose CodigoParada equals the argument are converted; an empty
                    // table or no match yields an empty list, not null.
                    foreach (MaterialEntity material in conn.Table<MaterialEntity>().Where(material => material.CodigoParada == codigoParada))
                    {
                        results.Add(this._converter.EntityToPOCO(material));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return results;
        }

        public Modelo.POCO.Material BuscaPorCodigoMaterialEParada(int codigoMaterial, int codigoParada)
        {
            try
            {
                Material material = null;
                using (var conn = new SQLiteConnection(_pathSQLite, true))
                {
                    // Both codes must match, and if several rows do, only the first one the query
                    // returns is used.
                    MaterialEntity materialEntity = conn.Table<MaterialEntity>()
                                                        .Where(m => m.CodigoMaterial == codigoMaterial && m.CodigoParada == codigoParada)
                                                        .FirstOrDefault();

                    if (materialEntity != null)
                    {
                        material = this._converter.EntityToPOCO(materialEntity);
                    }
                }
                return material;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
