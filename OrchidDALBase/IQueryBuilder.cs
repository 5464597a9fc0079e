using System;
using System.Collections.Generic;

namespace OrchidDALBase
{
    /// <summary>
    /// Base Query Builder interface for database operations
    /// </summary>
    public interface IQueryBuilder<T> where T : class
    {
        /// <summary>
        /// Public property for Primary key
        /// </summary>
        string _KeyColumn { get; set; }

        /// <summary>
        /// Public property for Table Name
        /// </summary>
        string _TableName { get; set; }

        /// <summary>
        /// Dapper powered Database operation as SELECT * 
        /// </summary>
        /// <returns></returns>
        string SelectAll();

        /// <summary>
        /// Dapper powered Database operation as SELECT * by ID filtered
        /// </summary>
        /// <returns></returns>
        string SelectByID(Guid ID);

        /// <summary>
        /// Dapper powered Database operation as UPDATE TABLE
        /// </summary>
        /// <returns></returns>
        string Update(T typeOfObject);

        /// <summary>
        /// Dapper powered Database operation as UPDATE TABLE on Primary key column
        /// </summary>
        /// <param name="id">New unique ID to be updated on database</param>
        /// <param name="oldId">Old unique ID of currently openned database entity</param>
        string UpdateKey(Guid id, Guid oldId);

        /// <summary>
        /// Dapper powered Database operation as INSERT TABLE
        /// </summary>
        /// <param name="typeOfObject">Object of T</param>
        string Insert(T typeOfObject);

        /// <summary>
        /// Dapper powered Database operation as DELETE FROM TABLE
        /// </summary>
        string Delete(Guid id);

        /// <summary>
        /// Dapper powered Database to return filtered group of rows
        /// </summary>
        /// <param name="columnValuePair">Dictionary object containing column names with values to be used as filter(s) on SQL</param>
        /// <returns>Filtered SELECT SQL string statement</returns>
        string SelectAllFiltered(Dictionary<string, object> columnValuePair);
    }
}
