namespace Dratevik.MobileFramework.Core.Dao.Entities
{
    /// <summary>
    /// Marks a class as a table row that a DAO stores (the Entity side of POCO and Entity).
    /// </summary>
    public interface IEntity
    {
    }
}
