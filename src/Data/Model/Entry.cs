/*
 * Maps one debt record to a LINQ to SQL table: the amount, whether it is owed (IsOwed), a
 * description, the creation date, optional due and completion dates, and the id of the person
 * involved. EntryID is an identity column that the database generates and that is read back after
 * insert. Person is resolved through an EntityRef by matching PersonID on both sides.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace metrOWE.Data.Model
{
    [Table()]
    public class Entry
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int EntryID { get; set; }

        [Column()]
        public double Amount { get; set; }
        [Column()]
        public bool IsOwed { get; set; }
        [Column()]
        public string EntryDescription { get; set; }
        [Column()]
        public DateTime? DueDate { get; set; }
        [Column()]
        public DateTime CreatedDate { get; set; }
        [Column()]
        public bool IsCompleted { get; set; }
        [Column()]
        public DateTime? CompletedDate { get; set; }
        [Column()]
        public int PersonID { get; set; }

        private EntityRef<Person> _person;

        [Association(Storage = "_person", ThisKey = "PersonID", OtherKey = "PersonID", IsForeignKey = true)]
        public Person Person
        {
            get
            {
                return _person.Entity;
            }
            set
            {
                _person.Entity = value;
            }
        }

    }
}
