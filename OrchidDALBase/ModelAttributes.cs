/*
 * Class attribute giving a model's database table name and key column; QueryBuilder reads the
 * first one on T through reflection.
 */
using System;

namespace OrchidDALBase
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModelAttributes : Attribute
    {
        private string _Key;
        private string _TableName;

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }
    }
}
