/*
 * Stores domain objects in a SQLite database by converting each one through _converter to an
 * Entity row, and converts rows back on reads. Each method opens and disposes its own connection
 * on the path captured in the constructor, so no connection or transaction is shared between
 * calls. The constructor makes sure the Entity table exists before any other method runs.
 * _converter is not assigned here, so a subclass must set it before any method that converts is
 * called.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using Dratevik.MobileFramework.Core.Dao.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Dratevik.MobileFramework.Core.Dao
{
    /// <summary>
    /// Insere returns the key of the stored object; the other members work on a single object or
    /// the whole table.
    /// </summary>
    public interface IDao<POCO, Entity> where POCO : IPOCO where Entity : IEntity
    {
        object Insere(POCO objeto);
        void Atualiza(POCO objeto);
        POCO BuscaPorCodigo(object codigo);
        IList<POCO> Listar();
        void Remover(POCO objeto);
    }
    
    /// <summary>
    /// Entity needs new() because sqlite-net's CreateTable, Find and Table build Entity instances
    /// themselves.
    /// </summary>
    public abstract class BaseDao<POCO, Entity> : IDao<POCO, Entity> where POCO : class, IPOCO where Entity : class, IEntity, new()
    {
        protected IConverter<POCO, Entity> _converter;
        protected string _pathSQLite;

        public BaseDao()
        {
            // The path is read once, so a later change to ControleArquivoBanco's Path is not seen
            // by this instance.
            _pathSQLite = ControleArquivoBanco.Instance.Path;
            try
            {
                // The false argument tells sqlite-net to store DateTime values as text rather than
                // ticks; every method passes the same value so dates read back the way they were
                // written.
                using (SQLiteConnection conn = new SQLiteConnection(_pathSQLite, false))
                {
                    conn.CreateTable<Entity>();
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        public virtual void Atualiza(POCO objeto)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_pathSQLite, false))
            {
                try
                {
                    Entity novaEntity = _converter.POCOToEntity(objeto);
                    // Update matches the row by the entity's primary key; its affected-row count
                    // is ignored, so a missing row is silently left unchanged.
                    conn.Update(novaEntity);
                    conn.Commit();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public virtual POCO BuscaPorCodigo(object codigo)
        {
            Entity novaEntity;
            using (SQLiteConnection conn = new SQLiteConnection(_pathSQLite, false))
            {
                try
                {
                    // Find returns null when no row has this key, which becomes a null POCO for
                    // the caller.
                    novaEntity = conn.Find<Entity>(codigo);
                    if (novaEntity == null)
                        return default(POCO);
                    return _converter.EntityToPOCO(novaEntity);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public virtual object Insere(POCO objeto)
        {          
            using (SQLiteConnection conn = new SQLiteConnection(_pathSQLite, false))
            {
                try
                {
                    Entity novaEntity = _converter.POCOToEntity(objeto);
                    // With an autoincrement key, sqlite-net writes the new key back into
                    // novaEntity, so converting back lets the returned code be the generated one,
                    // e.g. 0 before and 7 after.
                    conn.Insert(novaEntity);
                    conn.Commit();
                    objeto = _converter.EntityToPOCO(novaEntity);
                    return objeto.GetCodigo();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public virtual IList<POCO> Listar()
        {
            using (SQLiteConnection conn = new SQLiteConnection(_pathSQLite, false))
            {
                try
                {
                    // Loads the whole table into memory before converting.
                    List<Entity> listEntity = conn.Table<Entity>().ToList();
                    List<POCO> listPoco = new List<POCO>();
                    foreach (var e in listEntity)
                    {
                        listPoco.Add(_converter.EntityToPOCO(e));
                    }
                    return listPoco;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public virtual void Remover(POCO objeto)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_pathSQLite, false))
            {
                try
                {
                    // Only the object's key is used; no row with that key means nothing is
                    // deleted.
                    conn.Delete<Entity>(objeto.GetCodigo());
                    conn.Commit();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Helper for subclasses with custom queries; an empty input gives an empty list.
        /// </summary>
        protected IList<POCO> ConverteLista(IList<Entity> input)
        {
            List<POCO> output = new List<POCO>();
            foreach (Entity entity in input)
            {
                POCO objeto = _converter.EntityToPOCO(entity);
                output.Add(objeto);
            }
            return output;
        }
    }
}
