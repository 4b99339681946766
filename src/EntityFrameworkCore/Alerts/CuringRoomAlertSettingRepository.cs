/*
 * Stores alert settings through EF Core and caches each setting in a distributed cache under the
 * string form of its Guid. GetCacheAsync reads through the cache: on a miss it loads the setting
 * from the database and caches it. SetCacheAsync and RemoveCacheAsync let callers refresh or drop
 * an entry after the stored setting changes. These calls pass no expiry options, so entry lifetime
 * follows the cache's own defaults.
 */
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.CuringRoom.Alerts
{
    public class CuringRoomAlertSettingRepository : EfCoreRepository<ICuringRoomDbContext, CuringRoomAlertSetting, Guid>,ICuringRoomAlertSettingRepository
    {
        private readonly IDistributedCache<CuringRoomAlertSetting> _cache;//缓存
        private readonly IDataFilter _dataFilter;
        public CuringRoomAlertSettingRepository(
            IDbContextProvider<ICuringRoomDbContext> dbContextProvider,
            IDistributedCache<CuringRoomAlertSetting> cache,
            IDataFilter dataFilter)
            : base(dbContextProvider)
        {
            _cache = cache;
            _dataFilter = dataFilter;
        }

        public async Task<CuringRoomAlertSetting> GetCacheAsync(Guid id)
        {
            CuringRoomAlertSetting entity = await _cache.GetAsync(id.ToString());
            if (entity == null)
            {
                // GetAsync throws for an unknown id, so nothing is cached in that case.
                entity = await GetAsync(id);

                await _cache.SetAsync(id.ToString(), entity);
            }
            return entity;
        }

        public async Task RemoveCacheAsync(Guid id)
        {
            await _cache.RemoveAsync(id.ToString());
        }

        public async Task SetCacheAsync(Guid id, CuringRoomAlertSetting entity)
        {
            await _cache.SetAsync(id.ToString(), entity);
        }


    }
    public static class CuringRoomAlertSettingEfCoreQueryableExtensions
    {
        /// <summary>
        /// Returns the query unchanged whether include is true or false, so it adds no related
        /// data.
        /// </summary>
        public static IQueryable<CuringRoomAlertSetting> IncludeDetails(this IQueryable<CuringRoomAlertSetting> queryable, bool include = true)
        {
            if (!include)
            {
                return queryable;
            }

            return queryable;
        }
    }
}
