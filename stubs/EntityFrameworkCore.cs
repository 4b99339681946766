// 代替 ABP Framework (包源里没有 Volo.Abp.*), 只有本模块调用的成员
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IEfCoreDbContext
    {
        DbSet<TEntity> Set<TEntity>() where TEntity : class;

        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }

    public abstract class AbpDbContext<TDbContext> : DbContext, IEfCoreDbContext
        where TDbContext : DbContext
    {
        protected AbpDbContext(DbContextOptions<TDbContext> options)
            : base(options)
        {
        }
    }

    public interface IDbContextProvider<TDbContext>
    {
        IServiceProvider ServiceProvider { get; }

        TDbContext GetDbContext();
    }

    //当前 DI 作用域的 DbContext
    public class DbContextProvider<TDbContext> : IDbContextProvider<TDbContext>
    {
        public IServiceProvider ServiceProvider { get; }

        public DbContextProvider(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        public TDbContext GetDbContext()
        {
            return ServiceProvider.GetRequiredService<TDbContext>();
        }
    }

    //宿主给出连接字符串和数据库提供程序, 例如 (builder, connectionString) => builder.UseSqlite(connectionString)
    public class AbpDbContextOptions
    {
        public Dictionary<string, string> ConnectionStrings { get; } = new Dictionary<string, string>();

        /// <summary>
        /// In this stub Configure is a settable delegate, with ConnectionStrings on the same class;
        /// in ABP, Configure is a method taking an action on a configuration context, and
        /// connection strings live in AbpDbConnectionOptions.
        /// </summary>
        public Action<DbContextOptionsBuilder, string> Configure { get; set; }
    }

    public class AbpDbContextRegistrationOptions
    {
        private readonly IServiceCollection _services;

        public AbpDbContextRegistrationOptions(IServiceCollection services)
        {
            _services = services;
        }

        public void AddRepository<TEntity, TRepository>() where TRepository : class
        {
            _services.AddScoped<TRepository>();
            foreach (var repositoryInterface in typeof(TRepository).GetInterfaces())
            {
                _services.AddScoped(repositoryInterface, sp => sp.GetRequiredService<TRepository>());
            }
        }
    }

    public static class AbpDbContextServiceCollectionExtensions
    {
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services, Action<AbpDbContextRegistrationOptions> optionsBuilder)
            where TDbContext : DbContext, IEfCoreDbContext
        {
            var connectionStringName = typeof(TDbContext).GetCustomAttribute<ConnectionStringNameAttribute>().Name;
            services.AddDbContext<TDbContext>((sp, builder) =>
            {
                var options = sp.GetRequiredService<IOptions<AbpDbContextOptions>>().Value;
                // A name missing from ConnectionStrings throws here, while ABP falls back to its
                // default connection string.
                options.Configure(builder, options.ConnectionStrings[connectionStringName]);
            });
            foreach (var contextInterface in typeof(TDbContext).GetInterfaces().Where(x => typeof(IEfCoreDbContext).IsAssignableFrom(x)))
            {
                services.AddScoped(contextInterface, sp => sp.GetRequiredService<TDbContext>());
            }
            optionsBuilder(new AbpDbContextRegistrationOptions(services));
            return services;
        }
    }

    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddDistributedMemoryCache();
            context.Services.AddScoped<IDataFilter, DataFilter>();
            context.Services.AddScoped<ICurrentTenant, CurrentTenant>();
            context.Services.AddScoped(typeof(IDistributedCache<>), typeof(DistributedCache<>));
            context.Services.AddScoped(typeof(IDbContextProvider<>), typeof(DbContextProvider<>));
        }
    }
}

namespace Volo.Abp.EntityFrameworkCore.Modeling
{
    public class AbpModelBuilderConfigurationOptions
    {
        public string TablePrefix { get; set; }

        public string Schema { get; set; }

        public AbpModelBuilderConfigurationOptions(string tablePrefix, string schema)
        {
            TablePrefix = tablePrefix;
            Schema = schema;
        }
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : class
    {
        Task<TEntity> GetAsync(TKey id);

        Task<TEntity> InsertAsync(TEntity entity);

        Task<TEntity> UpdateAsync(TEntity entity);
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    //没有工作单元: 写入即保存
    public class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>
        where TDbContext : IEfCoreDbContext
        where TEntity : class
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        protected ICurrentTenant CurrentTenant => _dbContextProvider.ServiceProvider.GetRequiredService<ICurrentTenant>();

        protected IDataFilter DataFilter => _dbContextProvider.ServiceProvider.GetRequiredService<IDataFilter>();

        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public virtual Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            IQueryable<TEntity> query = _dbContextProvider.GetDbContext().Set<TEntity>();
            // This stub applies the tenant filter in the repository, so direct DbSet queries are
            // unfiltered; ABP applies it as a global query filter in the DbContext, together with
            // soft delete.
            if (typeof(IMultiTenant).IsAssignableFrom(typeof(TEntity)) && DataFilter.IsEnabled<IMultiTenant>())
            {
                var tenantId = CurrentTenant.Id;
                query = query.Where(x => EF.Property<Guid?>(x, nameof(IMultiTenant.TenantId)) == tenantId);
            }
            return Task.FromResult(query);
        }

        public virtual async Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await GetQueryableAsync()).FirstOrDefaultAsync(predicate);
        }

        public virtual async Task<TEntity> GetAsync(TKey id)
        {
            var entity = Expression.Parameter(typeof(TEntity));
            var predicate = Expression.Lambda<Func<TEntity, bool>>(
                Expression.Equal(Expression.Property(entity, "Id"), Expression.Constant(id, typeof(TKey))), entity);
            // This stub throws KeyNotFoundException, where ABP's GetAsync throws its
            // EntityNotFoundException.
            return await FindAsync(predicate)
                   ?? throw new KeyNotFoundException($"There is no {typeof(TEntity).Name} with id {id}");
        }

        public virtual async Task<TEntity> InsertAsync(TEntity entity)
        {
            _dbContextProvider.GetDbContext().Set<TEntity>().Add(entity);
            await _dbContextProvider.GetDbContext().SaveChangesAsync();
            return entity;
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity)
        {
            _dbContextProvider.GetDbContext().Set<TEntity>().Update(entity);
            await _dbContextProvider.GetDbContext().SaveChangesAsync();
            return entity;
        }
    }
}
