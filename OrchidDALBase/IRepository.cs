using System;
using System.Collections.Generic;

namespace OrchidDALBase
{
    /// <summary>
    /// Dapper powered generic repository using CRUD
    /// </summary>
    /// <typeparam name="T">Cast for any entity</typeparam>
    public interface IRepository<T> : IDisposable where T : class
    {
        /// <summary>
        /// Returns list of objects from database
        /// </summary>
        IEnumerable<T> GetList();

        /// <summary>
        /// Returns list of objects from database for given filter column name containing givven filter value
        /// </summary>
        /// <param name="filterColumn">Filter column name in sql statement</param>
        /// <param name="FilterValue">Filter value of the filtered column</param>
        IEnumerable<T> GetList(string filterColumn, string FilterValue);

        /// <summary>
        /// Returns single object from database
        /// </summary>
        /// <param name="id">Unique ID of database entity to be returned</param>
        T GetById(Guid id);

        /// <summary>
        /// Insert operation for database entity
        /// </summary>
        /// <param name="typeOfObject">Object of type T</param>
        FunctionMessage Add(T typeOfObject);

        /// <summary>
        /// Udpate operation for database entity
        /// </summary>
        /// <param name="typeOfObject">Object of type T</param>
        FunctionMessage Update(T typeOfObject);

        /// <summary>
        /// Updating keys of currently openned database entities
        /// </summary>
        /// <param name="id">New unique ID to be updated on database</param>
        /// <param name="oldId">Old unique ID of currently openned database entity</param>
        FunctionMessage UpdateKey(Guid id, Guid oldId);

        /// <summary>
        /// Delete operation for database entities by givven ID
        /// </summary>
        /// <param name="id">Unique ID of the database entry to be deleted</param>
        FunctionMessage Delete(Guid id);
    }
}
