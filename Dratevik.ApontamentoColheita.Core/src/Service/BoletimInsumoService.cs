/*
 * Persists BoletimInsumo items through BoletimInsumoDao, setting the key on insert, listing the
 * items of one BoletimParada, and detaching the object after removal.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class BoletimInsumoService : BaseService<BoletimInsumo, BoletimInsumoEntity>
    {
        public BoletimInsumoService() : base()
        {
            _dao = new BoletimInsumoDao();
        }
        protected override void Insere(BoletimInsumo boletimInsumo)
        {
            // The value returned by the DAO insert, cast to int?, becomes the item's key.
            boletimInsumo.CodigoBoletimInsumoCol = (int?)_dao.Insere(boletimInsumo);
        }
        public IList<BoletimInsumo> ListaBoletinsPorBoletimParada(int codigoBoletimParada)
        {
            return ((BoletimInsumoDao)_dao).ListaPorCodigoBoletimParada(codigoBoletimParada);
        }

        public override void Remover(BoletimInsumo boletim)
        {
            base.Remover(boletim);

            // Both keys are cleared once the row is removed, so the object no longer points at a
            // stored row or a parent.
            boletim.CodigoBoletimInsumoCol = null;
            boletim.CodigoBoletimColheita = null;
        }
    }
}
