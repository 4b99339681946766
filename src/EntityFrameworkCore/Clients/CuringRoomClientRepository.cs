/*
 * Stores and reads CuringRoomClient rows through EF Core and adds a distributed cache keyed by
 * device number. GetCacheAsync fills the cache from the database on a miss, and RemoveCacheAsync
 * drops the entry so the next read reloads it. Both methods switch to the null (host) tenant, so
 * they address the same cache entry whatever tenant the caller runs under.
 */
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.CuringRoom.Clients
{
    public class CuringRoomClientRepository : EfCoreRepository<ICuringRoomDbContext, CuringRoomClient, Guid>, ICuringRoomClientRepository
    {
        private readonly IDistributedCache<CuringRoomClient> _cache;

        public CuringRoomClientRepository(IDbContextProvider<ICuringRoomDbContext> dbContextProvider, IDistributedCache<CuringRoomClient> cache)
            : base(dbContextProvider)
        {
            _cache = cache;
        }

        public async Task<CuringRoomClient> GetCacheAsync(string deviceNo)
        {
            using (CurrentTenant.Change(null))
            {
                return await _cache.GetOrAddAsync(deviceNo, async () =>
                {
                    // The multi-tenant filter is off, so a client belonging to any tenant is found
                    // by its device number.
                    using (DataFilter.Disable<IMultiTenant>())
                    {
                        // FindAsync yields null when no client has this device number.
                        return await FindAsync(x => x.DeviceNo == deviceNo);
                    }
                });
            }
        }

        public async Task RemoveCacheAsync(string deviceNo)
        {
            using (CurrentTenant.Change(null))
            {
                await _cache.RemoveAsync(deviceNo);
            }
        }

        /// <summary>
        /// 根据AlertId查找所有客户端
        /// </summary>
        /// <param name="alertId"></param>
        /// <returns></returns>
        public async Task<List<CuringRoomClient>> GetListByAlertIdAsync(Guid alertId)
        {
            // The multi-tenant filter is not disabled here, unlike in GetCacheAsync, so only the
            // current tenant's clients match; no match gives an empty list.
            var query = await GetQueryableAsync();

            return query.Where(x => x.AlertId == alertId)
                        .ToList();
        }
    }
}
