/*
 * Converts between the BoletimInsumo model and BoletimInsumoEntity by copying the same seven
 * fields in both directions. Reading an entity also fills ObjMaterial through a new MaterialDao
 * lookup keyed by material code and stop code, so each read costs one query. Writing copies only
 * the codes and never reads ObjMaterial, so nothing about the loaded material is stored by this
 * converter.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    class BoletimInsumoConverter : IConverter<BoletimInsumo, BoletimInsumoEntity>
    {

        public BoletimInsumo EntityToPOCO(BoletimInsumoEntity input)
        {
            BoletimInsumo objBoletimInsumo = new BoletimInsumo()
            {
                CodigoBoletimInsumoCol = input.CodigoBoletimInsumoCol
                ,
                CodigoBoletimColheita = input.CodigoBoletimColheita
                ,
                CodigoMaterial = input.CodigoMaterial
                ,
                QtdUtilizada = input.QtdUtilizada
                ,
                Observacao = input.Observacao
                ,
                CodigoUnidadeInsumo = input.CodigoUnidadeInsumo
                ,
                CodigoParadaMaterial = input.CodigoParadaMaterial
            };
            // A new MaterialDao is created on every call, and no instance is shared between
            // conversions.
            MaterialDao daoMaterial = new MaterialDao();

            // Both codes go through explicit int casts, so this lookup expects each to be set and
            // within int range when the entity is read.
            objBoletimInsumo.ObjMaterial = daoMaterial.BuscaPorCodigoMaterialEParada((int)input.CodigoMaterial, (int)input.CodigoParadaMaterial);
            
            return objBoletimInsumo;
        }
        /// <summary>
        /// ObjMaterial is not carried over; only CodigoMaterial and CodigoParadaMaterial reach the
        /// entity.
        /// </summary>
        public BoletimInsumoEntity POCOToEntity(BoletimInsumo input)
        {
            return new BoletimInsumoEntity()
            {
                CodigoBoletimInsumoCol = input.CodigoBoletimInsumoCol
                ,
                CodigoBoletimColheita = input.CodigoBoletimColheita
                ,
                CodigoMaterial = input.CodigoMaterial
                ,
                QtdUtilizada = input.QtdUtilizada
                ,
                Observacao = input.Observacao
                ,
                CodigoUnidadeInsumo = input.CodigoUnidadeInsumo
                ,
                CodigoParadaMaterial = input.CodigoParadaMaterial
            };
        }
    }
}
