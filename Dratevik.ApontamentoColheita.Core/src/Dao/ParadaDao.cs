/*
 * Reads stop records (ParadaEntity) for an equipment family from the SQLite database whose path
 * BaseDao provides, and turns each row into a Parada through the ParadaConverter set in the
 * constructor. One method lists the family's stops as stored. Another removes repeated stop codes
 * and groups the stops by type under a type description. A third fetches a single stop by its code
 * and family.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using MoreLinq;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;


namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class ParadaDao : BaseDao<Parada, ParadaEntity>
	{
		public ParadaDao ()
		{
			_converter = new ParadaConverter ();
		}

        public IList<Parada> ListarPorFamiliaEquip(int codigoFamiliaEquipamento)
        {
            List<Parada> retorno = new List<Parada>();

            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    // The filter only runs when the foreach below enumerates it, which happens
                    // while the connection is still open.
                    var query = conn.Table<ParadaEntity>()
                                    .Where(o => o.CodigoFamiliaEquipamento.Equals(codigoFamiliaEquipamento));

                    foreach (var entity in query)
                    {
                        retorno.Add(_converter.EntityToPOCO(entity));
                    }
                }
            }
            catch (Exception x)
            {
                throw x;
            }

            // An empty list, not null, comes back when the family has no stops.
            return retorno;
        }

        public IList<AgrupamentoParada> ListaParadasAgrupadas(int codigoFamiliaEquipamento)
        {
            var lstRetorno = new List<AgrupamentoParada>();

            using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
            {
                // Where filters in the database, but DistinctBy and GroupBy are applied in memory
                // to the rows read. Example: rows with codes 5, 5, 7 and types A, A, B give group
                // A holding one stop 5 and group B holding stop 7. For a repeated code only the
                // first row read is kept.
                var paradasPorTipo = conn.Table<ParadaEntity>()
                                    .Where(p => (p.CodigoFamiliaEquipamento == codigoFamiliaEquipamento))
                                    .DistinctBy(p => p.CodigoParada).GroupBy(p => p.TipoParada);

                foreach (var item in paradasPorTipo)
                {
                    var agrupamento = new AgrupamentoParada();
                    // The group label is the description returned for the type key, not the raw
                    // key.
                    agrupamento.Agrupador = Parada.GetDescricaoTipo(item.Key);

                    foreach (var paradaEntity in item)
                    {
                        agrupamento.Add(_converter.EntityToPOCO(paradaEntity));
                    }

                    lstRetorno.Add(agrupamento);
                }

                return lstRetorno;
            }    
        }

        public Parada BuscaPorCodigoParadaEquipamento(int codigoParada, int codigoFamiliaEquipamento)
        {
            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    // First throws when no row matches both codes, so a missing stop reaches the
                    // caller as an exception rather than null.
                    var query = conn.Table<ParadaEntity>()
                        .Where(p => p.CodigoParada == codigoParada && p.CodigoFamiliaEquipamento == codigoFamiliaEquipamento)
                        .First();

                    return _converter.EntityToPOCO(query);
                }
            }
            catch (Exception x)
            {
                throw x;
            }
        }
	}
}
