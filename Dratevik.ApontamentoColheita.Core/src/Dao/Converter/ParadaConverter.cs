/*
 * Maps Parada to and from ParadaEntity by copying nine fields with matching names in both
 * directions. These are the association code, stop code, equipment family code, the two
 * descriptions, TipoParada and the three flags, with no conversion between them.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class ParadaConverter : IConverter<Parada, ParadaEntity>
    {
        /// <summary>
        /// FlagEquipamento, FlagMaoObra and FlagAdicionarInsumo are copied as they are. Whatever
        /// values the stored data uses reach the model unchanged.
        /// </summary>
        public Parada EntityToPOCO(ParadaEntity input)
        {
            Parada parada = new Parada()
            {
                CodigoAssocParadaFamiliaEquip = input.CodigoAssocParadaFamiliaEquip,
                CodigoParada = input.CodigoParada,
                CodigoFamiliaEquipamento = input.CodigoFamiliaEquipamento,
                DescricaoParada = input.DescricaoParada,
                DescricaoClasseParada = input.DescricaoClasseParada,
                TipoParada = input.TipoParada,
                FlagEquipamento = input.FlagEquipamento,
                FlagMaoObra = input.FlagMaoObra,
                FlagAdicionarInsumo = input.FlagAdicionarInsumo
            };

            return parada;
        }
        /// <summary>
        /// Writes back exactly the fields read by EntityToPOCO, so a round trip is lossless for
        /// this type.
        /// </summary>
        public ParadaEntity POCOToEntity(Parada input)
        {
            ParadaEntity parada = new ParadaEntity()
            {
                CodigoAssocParadaFamiliaEquip = input.CodigoAssocParadaFamiliaEquip,
                CodigoParada = input.CodigoParada,
                CodigoFamiliaEquipamento = input.CodigoFamiliaEquipamento,
                DescricaoParada = input.DescricaoParada,
                DescricaoClasseParada = input.DescricaoClasseParada,
                TipoParada = input.TipoParada,
                FlagEquipamento = input.FlagEquipamento,
                FlagMaoObra = input.FlagMaoObra,
                FlagAdicionarInsumo = input.FlagAdicionarInsumo
            };

            return parada;
        }
    }
}
