// Stands in for the host's library Nop.Data: an in-memory repository and the migration attribute.
using System.Globalization;
using FluentMigrator;
using Nop.Core;

namespace Nop.Data
{
    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }
        Task<TEntity> GetByIdAsync(int? id);
        Task InsertAsync(TEntity entity);
        Task DeleteAsync(TEntity entity);
    }

    /// <summary>
    /// Keeps the entities in memory for the life of the process.
    /// </summary>
    public class InMemoryRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
    {
        private readonly List<TEntity> _entities = new();
        private int _lastId;

        public IQueryable<TEntity> Table
        {
            get { lock (_entities) return _entities.ToList().AsQueryable(); }
        }

        public Task<TEntity> GetByIdAsync(int? id) => Task.FromResult(Table.FirstOrDefault(e => e.Id == id));

        public Task InsertAsync(TEntity entity)
        {
            lock (_entities)
            {
                entity.Id = ++_lastId;
                _entities.Add(entity);
            }
            return Task.CompletedTask;
        }

        public Task DeleteAsync(TEntity entity)
        {
            lock (_entities)
                _entities.Remove(entity);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Data.Migrations
{
    public enum MigrationProcessType
    {
        NoMatter,
        Installation,
        Update
    }

    /// <summary>
    /// A migration whose version is its timestamp ("yyyy/MM/dd HH:mm:ss:fffffff") in ticks.
    /// </summary>
    public class NopMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess)
        : MigrationAttribute(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", CultureInfo.InvariantCulture).Ticks, description)
    {
        public MigrationProcessType TargetMigrationProcess { get; } = targetMigrationProcess;
    }
}
