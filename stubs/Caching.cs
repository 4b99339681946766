// 代替 ABP Framework: 这里的包源没有 Volo.Abp.*, 只写本模块调用的成员
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.MultiTenancy;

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
