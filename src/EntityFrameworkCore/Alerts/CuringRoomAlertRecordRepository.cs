/*
 * Stores alert records through EF Core and keeps one record for each device and alert type in a
 * distributed cache. SetCacheAsync writes the record under a key built from the device number and
 * alert type, with a 30-minute absolute expiry. GetCacheAsync reads that same key but also treats
 * the record as absent once its EndTime is more than 30 minutes past. SetCloseAsync loads a record
 * by id, writes its closing fields and saves it.
 */
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Zalvotia.Ics.CuringRoom.Enums;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.CuringRoom.Alerts
{
    public class CuringRoomAlertRecordRepository : EfCoreRepository<ICuringRoomDbContext, CuringRoomAlertRecord, Guid>, ICuringRoomAlertRecordRepository
    {
        private readonly IDistributedCache<CuringRoomAlertRecord> _cache;//缓存
        public CuringRoomAlertRecordRepository(
            IDbContextProvider<ICuringRoomDbContext> dbContextProvider,
            IDistributedCache<CuringRoomAlertRecord> cache)
            : base(dbContextProvider)
        {
            _cache = cache;
        }

        /// <summary>
        /// Joins the device number and the alert type's enum member name with an underscore. The
        /// same pair always gives the same key, so a later SetCacheAsync replaces the earlier
        /// entry.
        /// </summary>
        private string GetCacheKey(string deviceNo,CuringRoomAlertType alertType)
        {
            return $"{deviceNo}_{alertType}";
        }

        public async Task<CuringRoomAlertRecord> GetCacheAsync(string deviceNo, CuringRoomAlertType alertType)
        {
            var cacheKey = GetCacheKey(deviceNo, alertType);
            var result = await _cache.GetAsync(cacheKey);
            if (result != null)
            {
                // This check counts from the record's EndTime, not from when it was cached. For
                // example, a record with an EndTime of 10:00 that was cached at 10:25 reads as
                // null after 10:30, even though the cache keeps it until 10:55.
                if (result.EndTime.AddMinutes(30)<DateTime.Now)
                {
                    return null;
                }
            }
            return result;
        }
        public async Task SetCacheAsync(string deviceNo, CuringRoomAlertType alertType, CuringRoomAlertRecord entity)
        {
            var cacheKey = GetCacheKey(deviceNo, alertType);
            await _cache.SetAsync(cacheKey, entity, new DistributedCacheEntryOptions() { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30) });
        }

        public async Task<CuringRoomAlertRecord> GetEmptyAsync()
        {
            // Builds the default record without touching the database or the cache.
            return await Task.FromResult(CuringRoomAlertRecord.GetDefault());
        }

        /// <summary>
        /// 关闭报警
        /// </summary>
        public async Task<CuringRoomAlertRecord> SetCloseAsync(Guid id,bool isClose,Guid? closerId, string? closerName, DateTime closeTime, string? closeContent)
        {
            // ABP's GetAsync throws when no record has this id, so nothing is updated.
            var model = await GetAsync(id);
            model.IsClosed = isClose;
            model.CloserId = closerId;
            model.CloserName = closerName;
            model.CloseTime = closeTime;
            model.CloseContent = closeContent;
            return await UpdateAsync(model);
        }
    }
}
