/*
 * Copies CodigoParada, CodigoMaterial and DescricaoMaterial between Material and MaterialEntity in
 * both directions. Nothing is converted or looked up.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class MaterialConverter : IConverter<Material, MaterialEntity>
    {
        public Material EntityToPOCO(MaterialEntity input)
        {
            Material material = new Material()
            {
                CodigoParada = input.CodigoParada,
                CodigoMaterial = input.CodigoMaterial,
                DescricaoMaterial = input.DescricaoMaterial
            };

            return material;
        }
        /// <summary>
        /// Reverses EntityToPOCO over the same three fields, so converting back and forth keeps
        /// every value.
        /// </summary>
        public MaterialEntity POCOToEntity(Material input)
        {
            MaterialEntity material = new MaterialEntity()
            {
                CodigoParada = input.CodigoParada,
                CodigoMaterial = input.CodigoMaterial,
                DescricaoMaterial = input.DescricaoMaterial
            };

            return material;
        }
    }
}
