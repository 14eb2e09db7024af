/*
 * Maps a person row with an identity key, display and contact fields, optional picture bytes and a
 * one-to-many link to that person's entries.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace metrOWE.Data.Model
{
    [Table]
    public class Person
    {
        /// <summary>
        /// The identity value is generated by the database and copied back into the object when the
        /// insert is submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int PersonID { get; set; }

        [Column]
        public int HashID { get; set; }

        [Column]
        public String DisplayName { get; set; }

        [Column]
        public String Email { get; set; }

        [Column(DbType = "image", CanBeNull = true)]
        public byte[] Image { get; set; }

        /// <summary>
        /// Kept as its own column, separate from whether Image holds bytes.
        /// </summary>
        [Column]
        public bool HasImage { get; set; }

        private EntitySet<Entry> _entries = new EntitySet<Entry>();

        /// <summary>
        /// Joins on Entry.PersonID equal to this PersonID.
        /// </summary>
        [Association(Storage="_entries", OtherKey="PersonID", ThisKey="PersonID")]
        public EntitySet<Entry> Entries
        {
            get { return _entries; }
            // Assign replaces the contents of the existing set instead of swapping in the passed
            // object.
            set { _entries.Assign(value); }
        }
    }
}
