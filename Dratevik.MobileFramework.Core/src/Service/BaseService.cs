/*
 * Thin service layer over an IDao: reads and removes pass straight through, while Salvar looks the
 * object up by its key and chooses insert or update. _dao is not assigned here, so a subclass must
 * set it before any call.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Entities;
using Dratevik.MobileFramework.Core.Dao;
using System.Collections.Generic;
using System;

namespace Dratevik.MobileFramework.Core.Service
{
    public class BaseService<POCO, Entity> : IService<POCO, Entity> where POCO : IPOCO where Entity : IEntity
    {
        protected IDao<POCO, Entity> _dao;

        public virtual POCO BuscaPorCodigo(POCO objeto)
        {
            return BuscaPorCodigo(objeto.GetCodigo());
        }

        public virtual POCO BuscaPorCodigo(object codigo)
        {
            return _dao.BuscaPorCodigo(codigo);
        }

        public virtual IList<POCO> Listar()
        {
            return _dao.Listar();
        }

        public virtual void Remover(POCO objeto)
        {
            _dao.Remover(objeto);
        }

        public virtual void Salvar(POCO objeto)
        {
            // Example: an object with code 5 and no row 5 is inserted, while an existing row 5 is
            // updated. This lookup runs outside the try, so its errors reach the caller directly.
            POCO objetoExistente = _dao.BuscaPorCodigo(objeto.GetCodigo());

            try
            {
                if (objetoExistente == null)
                {
                    Insere(objeto);
                }
                else
                    Atualiza(objeto);
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Protected virtual so subclasses can intercept inserts while Salvar still decides; the
        /// key returned by the DAO is discarded.
        /// </summary>
        protected virtual void Insere(POCO objeto)
        {
            _dao.Insere(objeto);
        }

        protected virtual void Atualiza(POCO objeto)
        {
            _dao.Atualiza(objeto);
        }
    }
}
