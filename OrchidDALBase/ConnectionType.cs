/*
 * Chooses the database type; Repository defaults to SQLite, while UnitOfWorkBase's one-argument
 * constructor uses SQLServer.
 */
namespace OrchidDALBase
{
    public enum ConnectionType
    {
        SQLServer,
        SQLite
    }
}
