// 代替 ABP Framework (包源里没有 Volo.Abp.*), 只有本模块调用的成员
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp
{
    public static class Check
    {
        public static void NotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }
    }

    public static class AbpEntityTypeBuilderExtensions
    {
        //按约定映射: 多租户实体的 TenantId
        public static void ConfigureByConvention(this EntityTypeBuilder b)
        {
            // This stub only marks TenantId as optional; ABP's ConfigureByConvention also maps its
            // other conventions, such as the concurrency stamp, extra properties and audit fields.
            if (typeof(IMultiTenant).IsAssignableFrom(b.Metadata.ClrType))
            {
                b.Property<Guid?>(nameof(IMultiTenant.TenantId)).IsRequired(false);
            }
        }
    }

    //Dispose 时执行一个动作
    internal class DisposeAction : IDisposable
    {
        private readonly Action _action;

        public DisposeAction(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            _action();
        }
    }
}

namespace Volo.Abp.Modularity
{
    public abstract class AbpModule
    {
        public virtual void ConfigureServices(ServiceConfigurationContext context)
        {
        }
    }

    public class DependsOnAttribute : Attribute
    {
        public Type[] DependedTypes { get; }

        public DependsOnAttribute(params Type[] dependedTypes)
        {
            DependedTypes = dependedTypes;
        }
    }

    public class ServiceConfigurationContext
    {
        public IServiceCollection Services { get; }

        public ServiceConfigurationContext(IServiceCollection services)
        {
            Services = services;
        }
    }

    public static class AbpModuleServiceCollectionExtensions
    {
        //宿主调用: 加载模块及其依赖, 每个模块一次, 依赖在前
        public static IServiceCollection AddApplication<TModule>(this IServiceCollection services)
            where TModule : AbpModule
        {
            // This stub runs only each module's ConfigureServices and returns the service
            // collection; ABP's AddApplication also runs the pre- and post-configure phases and
            // returns an application object to initialize.
            var context = new ServiceConfigurationContext(services);
            foreach (var moduleType in SortByDependency(typeof(TModule), new List<Type>()))
            {
                ((AbpModule)Activator.CreateInstance(moduleType)).ConfigureServices(context);
            }
            return services;
        }

        private static List<Type> SortByDependency(Type moduleType, List<Type> sorted)
        {
            if (!sorted.Contains(moduleType))
            {
                foreach (var dependency in moduleType.GetCustomAttributes<DependsOnAttribute>().SelectMany(x => x.DependedTypes))
                {
                    SortByDependency(dependency, sorted);
                }
                sorted.Add(moduleType);
            }
            return sorted;
        }
    }
}

namespace Volo.Abp.Data
{
    public class ConnectionStringNameAttribute : Attribute
    {
        public string Name { get; }

        public ConnectionStringNameAttribute(string name)
        {
            Name = name;
        }
    }

    public interface IDataFilter
    {
        IDisposable Disable<TFilter>() where TFilter : class;

        bool IsEnabled<TFilter>() where TFilter : class;
    }

    //每个 DI 作用域一份
    public class DataFilter : IDataFilter
    {
        private readonly HashSet<Type> _disabled = new HashSet<Type>();

        public IDisposable Disable<TFilter>() where TFilter : class
        {
            var changed = _disabled.Add(typeof(TFilter));
            return new DisposeAction(() =>
            {
                if (changed)
                {
                    _disabled.Remove(typeof(TFilter));
                }
            });
        }

        public bool IsEnabled<TFilter>() where TFilter : class
        {
            return !_disabled.Contains(typeof(TFilter));
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }

    public interface ICurrentTenant
    {
        Guid? Id { get; }

        IDisposable Change(Guid? id);
    }

    //每个 DI 作用域一份
    public class CurrentTenant : ICurrentTenant
    {
        public Guid? Id { get; private set; }

        public IDisposable Change(Guid? id)
        {
            // This stub keeps the tenant in a field of the scoped object, while ABP's
            // CurrentTenant reads and sets it through an async-local accessor.
            var parentId = Id;
            Id = id;
            return new DisposeAction(() => Id = parentId);
        }
    }
}

namespace Volo.Abp.Caching
{
    public interface IDistributedCache<TCacheItem> where TCacheItem : class
    {
        Task<TCacheItem> GetAsync(string key);

        Task SetAsync(string key, TCacheItem value, DistributedCacheEntryOptions options = null);

        Task<TCacheItem> GetOrAddAsync(string key, Func<Task<TCacheItem>> factory);

        Task RemoveAsync(string key);
    }

    //以 JSON 存在 Microsoft 的 IDistributedCache 里, 键按缓存项类型和当前租户分开
    public class DistributedCache<TCacheItem> : IDistributedCache<TCacheItem> where TCacheItem : class
    {
        private readonly IDistributedCache _cache;
        private readonly ICurrentTenant _currentTenant;

        public DistributedCache(IDistributedCache cache, ICurrentTenant currentTenant)
        {
            _cache = cache;
            _currentTenant = currentTenant;
        }

        private string NormalizeKey(string key)
        {
            return $"{typeof(TCacheItem).FullName}:{_currentTenant.Id}:{key}";
        }

        public async Task<TCacheItem> GetAsync(string key)
        {
            var bytes = await _cache.GetAsync(NormalizeKey(key));
            return bytes == null ? null : JsonSerializer.Deserialize<TCacheItem>(bytes);
        }

        public async Task SetAsync(string key, TCacheItem value, DistributedCacheEntryOptions options = null)
        {
            // Without options the entry never expires in this stub, whereas ABP falls back to its
            // global default cache entry options.
            await _cache.SetAsync(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(value), options ?? new DistributedCacheEntryOptions());
        }

        public async Task<TCacheItem> GetOrAddAsync(string key, Func<Task<TCacheItem>> factory)
        {
            var value = await GetAsync(key);
            if (value == null)
            {
                value = await factory();
                await SetAsync(key, value);
            }
            return value;
        }

        public async Task RemoveAsync(string key)
        {
            await _cache.RemoveAsync(NormalizeKey(key));
        }
    }
}
