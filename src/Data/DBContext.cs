/*
 * Linq-to-sql context over a database file in isolated storage, exposing tables of entries and
 * people plus generic helpers that queue inserts and deletes for any mapped type.
 */
using System.Data.Linq;
using metrOWE.Data.Model;

namespace metrOWE.Data
{
    /// <summary>
    /// Primary linq-to-sql database context
    /// </summary>
    public class DBContext : DataContext
    {
        /// <summary>
        /// Connection string
        /// </summary>
        public DBContext() : base("Data Source=isostore:/db105.sdf") 
        {
        }

        public Table<Entry> Entries;
        public Table<Person> People;

        /// <summary>
        /// Only queues the insert; nothing is written until SubmitChanges is called on this same
        /// context.
        /// </summary>
        public void Add<T>(T entity) where T : class
        {
            this.GetTable<T>().InsertOnSubmit(entity);
        }

        /// <summary>
        /// Queues removal of an entity already tracked by this context; it takes effect on the next
        /// SubmitChanges.
        /// </summary>
        public void Delete<T>(T entity) where T : class
        {
            this.GetTable<T>().DeleteOnSubmit(entity);
        }
    }
}
