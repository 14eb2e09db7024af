// Stand-in for LINQ to SQL on the phone (System.Data.Linq): a small working replacement on SQLite. A context
// loads its tables' rows on first use (one object per row), resolves associations from their keys, and writes
// inserts, changes and deletes in one transaction on SubmitChanges, with every value as a parameter.
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace System.Data.Linq
{
    internal interface IEntityRef
    {
        object Entity { get; set; }
    }

    internal interface IEntitySet
    {
        void Load(IEnumerable<object> entities);
    }

    public struct EntityRef<TEntity> : IEntityRef where TEntity : class
    {
        private TEntity _entity;

        public TEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        object IEntityRef.Entity
        {
            get { return _entity; }
            set { _entity = (TEntity)value; }
        }
    }

    /// <summary>
    /// A plain list filled on load or by Assign, without the Add, Remove and change events of LINQ
    /// to SQL's EntitySet.
    /// </summary>
    public sealed class EntitySet<TEntity> : IEnumerable<TEntity>, IEntitySet where TEntity : class
    {
        private readonly List<TEntity> _entities = new List<TEntity>();

        public void Assign(IEnumerable<TEntity> entitySource)
        {
            var entities = entitySource.ToList();
            _entities.Clear();
            _entities.AddRange(entities);
        }

        void IEntitySet.Load(IEnumerable<object> entities)
        {
            Assign(entities.Cast<TEntity>());
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return _entities.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class DataLoadOptions
    {
        /// <summary>
        /// Associations are always resolved, so this asks for nothing more.
        /// </summary>
        public void LoadWith<T>(Expression<Func<T, object>> expression)
        {
        }
    }

    public sealed class Table<TEntity> : IEnumerable<TEntity> where TEntity : class
    {
        private readonly DataContext _context;

        internal Table(DataContext context)
        {
            _context = context;
        }

        public void InsertOnSubmit(TEntity entity)
        {
            _context.Inserts.Add(entity);
        }

        public void DeleteOnSubmit(TEntity entity)
        {
            _context.Deletes.Add(entity);
        }

        /// <summary>
        /// Enumerates a copy of the rows the context read once, on first use, so LINQ operators run
        /// in memory and later changes by other contexts go unseen; LINQ to SQL's Table is
        /// queryable and sends each query to the database.
        /// </summary>
        public IEnumerator<TEntity> GetEnumerator()
        {
            return _context.Rows(typeof(TEntity)).Cast<TEntity>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DataContext : IDisposable
    {
        private readonly string _file;
        private readonly Dictionary<Type, object> _tables = new Dictionary<Type, object>();
        private readonly Dictionary<object, object[]> _loaded = new Dictionary<object, object[]>(ReferenceEqualityComparer.Instance);
        private Dictionary<Type, List<object>> _rows;
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;

        internal readonly List<object> Inserts = new List<object>();
        internal readonly List<object> Deletes = new List<object>();

        /// <summary>
        /// "Data Source=isostore:/name" is a file in the app's isolated storage. The Table fields are filled here.
        /// </summary>
        public DataContext(string fileOrConnection)
        {
            var name = fileOrConnection.Substring(fileOrConnection.IndexOf("isostore:", StringComparison.Ordinal) + 9).TrimStart('/');
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var root = typeof(IsolatedStorageFile).GetProperty("RootDirectory", BindingFlags.Instance | BindingFlags.NonPublic);
                _file = Path.Combine((string)root.GetValue(store), name);
            }
            foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Table<>))
                    field.SetValue(this, GetTable(field.FieldType.GetGenericArguments()[0]));
            }
        }

        public DataLoadOptions LoadOptions { get; set; }

        public Table<TEntity> GetTable<TEntity>() where TEntity : class
        {
            return (Table<TEntity>)GetTable(typeof(TEntity));
        }

        private object GetTable(Type type)
        {
            object table;
            if (!_tables.TryGetValue(type, out table))
            {
                table = Activator.CreateInstance(typeof(Table<>).MakeGenericType(type), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null);
                _tables[type] = table;
            }
            return table;
        }

        public bool DatabaseExists()
        {
            return File.Exists(_file);
        }

        public void CreateDatabase()
        {
            Execute(() =>
            {
                foreach (var map in _tables.Keys.Select(EntityMap.Of))
                {
                    // Only a generated key becomes a primary key here, whereas LINQ to SQL's
                    // CreateDatabase makes every IsPrimaryKey column the table's key.
                    var columns = map.Columns.Select(c => "[" + c.Name + "] " + (c.IsDbGenerated ? "INTEGER PRIMARY KEY AUTOINCREMENT" : SqlType(c.Property.PropertyType)));
                    Command("CREATE TABLE [" + map.Name + "] (" + string.Join(", ", columns) + ")").ExecuteNonQuery();
                }
            });
        }

        internal List<object> Rows(Type type)
        {
            if (_rows == null)
                Load();
            return _rows[type];
        }

        private void Load()
        {
            _rows = new Dictionary<Type, List<object>>();
            Execute(() =>
            {
                foreach (var type in _tables.Keys)
                {
                    var map = EntityMap.Of(type);
                    var rows = new List<object>();
                    var select = "SELECT " + string.Join(", ", map.Columns.Select(c => "[" + c.Name + "]")) + " FROM [" + map.Name + "]";
                    using (var reader = Command(select).ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var entity = Activator.CreateInstance(type);
                            for (int i = 0; i < map.Columns.Count; i++)
                                map.Columns[i].Property.SetValue(entity, Read(reader, i, map.Columns[i].Property.PropertyType));
                            _loaded[entity] = map.Values(entity);
                            rows.Add(entity);
                        }
                    }
                    _rows[type] = rows;
                }
            });
            // All associations are filled here at once by comparing keys with Equals, whereas LINQ
            // to SQL loads one on first access unless LoadWith asks for it.
            foreach (var entity in _rows.Values.SelectMany(rows => rows))
            {
                foreach (var association in EntityMap.Of(entity.GetType()).Associations)
                {
                    var key = association.ThisKey.GetValue(entity);
                    association.Set(entity, _rows[association.OtherType].Where(other => Equals(association.OtherKey.GetValue(other), key)));
                }
            }
        }

        /// <summary>
        /// Inserts (parents first, generated keys read back), changes to loaded objects, then deletes.
        /// </summary>
        public void SubmitChanges()
        {
            var inserted = new List<object>();
            Execute(() =>
            {
                foreach (var entity in Inserts)
                    Insert(entity, inserted);
                foreach (var entity in _loaded.Keys.Except(Deletes).ToList())
                {
                    var map = EntityMap.Of(entity.GetType());
                    map.SyncForeignKeys(entity);
                    if (map.Values(entity).SequenceEqual(_loaded[entity]))
                        continue;
                    var columns = map.Columns.Where(c => c != map.Key).ToList();
                    // The row is matched by key alone and the count of changed rows is not
                    // checked, so no conflict is ever reported; LINQ to SQL by default also
                    // compares the original values and throws ChangeConflictException when no row
                    // matches.
                    var update = "UPDATE [" + map.Name + "] SET " + string.Join(", ", columns.Select((c, i) => "[" + c.Name + "] = @p" + i))
                        + " WHERE [" + map.Key.Name + "] = @key";
                    var command = Command(update, columns.Select(c => c.Property.GetValue(entity)).ToArray());
                    command.Parameters.AddWithValue("@key", map.Key.Property.GetValue(entity));
                    command.ExecuteNonQuery();
                }
                // A deleted object that this context never loaded is skipped without error,
                // whereas LINQ to SQL's DeleteOnSubmit already throws for an object it does not
                // track.
                foreach (var entity in Deletes.Where(_loaded.ContainsKey))
                {
                    var map = EntityMap.Of(entity.GetType());
                    Command("DELETE FROM [" + map.Name + "] WHERE [" + map.Key.Name + "] = @p0", map.Key.Property.GetValue(entity)).ExecuteNonQuery();
                }
            });
            foreach (var entity in _loaded.Keys.ToList())
                _loaded[entity] = EntityMap.Of(entity.GetType()).Values(entity);
            foreach (var entity in inserted)
            {
                _loaded[entity] = EntityMap.Of(entity.GetType()).Values(entity);
                if (_rows != null)
                    _rows[entity.GetType()].Add(entity);
            }
            foreach (var entity in Deletes)
            {
                _loaded.Remove(entity);
                if (_rows != null)
                    _rows[entity.GetType()].Remove(entity);
            }
            Inserts.Clear();
            Deletes.Clear();
        }

        private void Insert(object entity, List<object> inserted)
        {
            if (inserted.Contains(entity) || _loaded.ContainsKey(entity))
                return;
            var map = EntityMap.Of(entity.GetType());
            // Only parents that were passed to InsertOnSubmit are written first, whereas LINQ to
            // SQL also inserts new objects it reaches through associations.
            foreach (var parent in map.Parents(entity).Where(Inserts.Contains))
                Insert(parent, inserted);
            map.SyncForeignKeys(entity);
            var columns = map.Columns.Where(c => !c.IsDbGenerated).ToList();
            var insert = "INSERT INTO [" + map.Name + "] (" + string.Join(", ", columns.Select(c => "[" + c.Name + "]"))
                + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            Command(insert, columns.Select(c => c.Property.GetValue(entity)).ToArray()).ExecuteNonQuery();
            if (map.Key.IsDbGenerated)
                map.Key.Property.SetValue(entity, Convert.ToInt32(Command("SELECT last_insert_rowid()").ExecuteScalar()));
            inserted.Add(entity);
        }

        /// <summary>
        /// One connection, not pooled, for the work, in one transaction.
        /// </summary>
        private void Execute(Action work)
        {
            using (_connection = new SqliteConnection("Data Source=" + _file + ";Pooling=False"))
            {
                _connection.Open();
                using (_transaction = _connection.BeginTransaction())
                {
                    work();
                    _transaction.Commit();
                }
            }
            _connection = null;
            _transaction = null;
        }

        private SqliteCommand Command(string sql, params object[] values)
        {
            var command = _connection.CreateCommand();
            command.Transaction = _transaction;
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }

        private static object Read(SqliteDataReader reader, int i, Type type)
        {
            if (reader.IsDBNull(i))
                return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(DateTime))
                return reader.GetDateTime(i);
            if (type == typeof(byte[]))
                return reader.GetValue(i);
            return Convert.ChangeType(reader.GetValue(i), type, CultureInfo.InvariantCulture);
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(int) || type == typeof(long) || type == typeof(bool))
                return "INTEGER";
            if (type == typeof(double) || type == typeof(float))
                return "REAL";
            return type == typeof(byte[]) ? "BLOB" : "TEXT";
        }

        /// <summary>
        /// Does nothing, so the context stays usable after disposal, whereas LINQ to SQL's
        /// DataContext throws ObjectDisposedException when used after Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The table, columns and associations that an entity class's attributes name.
    /// </summary>
    internal class EntityMap
    {
        private static readonly Dictionary<Type, EntityMap> _maps = new Dictionary<Type, EntityMap>();

        public string Name;
        public List<ColumnMap> Columns = new List<ColumnMap>();
        public ColumnMap Key;
        public List<AssociationMap> Associations = new List<AssociationMap>();

        public static EntityMap Of(Type type)
        {
            lock (_maps)
            {
                EntityMap map;
                if (_maps.TryGetValue(type, out map))
                    return map;
                // The table is named after the class and each column after its property, whereas
                // LINQ to SQL uses a Table or Column attribute's Name when one is set.
                map = new EntityMap { Name = type.Name };
                foreach (var property in type.GetProperties())
                {
                    var column = property.GetCustomAttribute<ColumnAttribute>();
                    if (column != null)
                    {
                        var columnMap = new ColumnMap { Property = property, Name = property.Name, IsDbGenerated = column.IsDbGenerated };
                        map.Columns.Add(columnMap);
                        if (column.IsPrimaryKey)
                            map.Key = columnMap;
                    }
                    var association = property.GetCustomAttribute<AssociationAttribute>();
                    if (association != null)
                    {
                        var storage = type.GetField(association.Storage, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                        var other = storage.FieldType.GetGenericArguments()[0];
                        map.Associations.Add(new AssociationMap
                        {
                            Storage = storage,
                            OtherType = other,
                            ThisKey = type.GetProperty(association.ThisKey),
                            OtherKey = other.GetProperty(association.OtherKey),
                            IsForeignKey = association.IsForeignKey
                        });
                    }
                }
                _maps[type] = map;
                return map;
            }
        }

        public object[] Values(object entity)
        {
            return Columns.Select(c => c.Property.GetValue(entity)).ToArray();
        }

        public IEnumerable<object> Parents(object entity)
        {
            return Associations.Where(a => a.IsForeignKey).Select(a => a.Get(entity)).Where(parent => parent != null).ToList();
        }

        /// <summary>
        /// A foreign key takes its value from the associated object.
        /// </summary>
        public void SyncForeignKeys(object entity)
        {
            foreach (var association in Associations.Where(a => a.IsForeignKey))
            {
                var parent = association.Get(entity);
                if (parent != null)
                    association.ThisKey.SetValue(entity, association.OtherKey.GetValue(parent));
            }
        }
    }

    internal class ColumnMap
    {
        public PropertyInfo Property;
        public string Name;
        public bool IsDbGenerated;
    }

    internal class AssociationMap
    {
        public FieldInfo Storage;
        public Type OtherType;
        public PropertyInfo ThisKey;
        public PropertyInfo OtherKey;
        public bool IsForeignKey;

        public object Get(object entity)
        {
            var reference = Storage.GetValue(entity) as IEntityRef;
            return reference == null ? null : reference.Entity;
        }

        public void Set(object entity, IEnumerable<object> others)
        {
            var value = Storage.GetValue(entity) ?? Activator.CreateInstance(Storage.FieldType);
            var reference = value as IEntityRef;
            if (reference != null)
                reference.Entity = others.FirstOrDefault();
            else
                ((IEntitySet)value).Load(others);
            Storage.SetValue(entity, value);
        }
    }
}
