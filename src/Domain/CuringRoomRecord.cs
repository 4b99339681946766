/*
 * Defines the collected record, a multi-tenant entity read back per device and time range, and the
 * current-value entity keyed by a string, with their repository contracts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.CuringRoom.Records
{
    //采集记录
    public class CuringRoomRecord : IMultiTenant
    {
        public Guid Id { get; set; }
        public Guid? TenantId { get; set; }
        public Guid ClientId { get; set; }
        public string DeviceNo { get; set; }
        public string NodeNo { get; set; }
        public DateTime ClientTime { get; set; }
    }

    //当前值, Id 为字符串
    public class CuringRoomCurrent
    {
        /// <summary>
        /// Chosen by the caller, such as "D1-N1" in the tests; this type is not multi-tenant, so
        /// queries on it ignore the current tenant.
        /// </summary>
        public string Id { get; set; }
        public string DeviceNo { get; set; }
        public string NodeNo { get; set; }
    }

    public interface ICuringRoomRecordRepository : IRepository<CuringRoomRecord, Guid>
    {
        Task<List<CuringRoomRecord>> GetAllListAsync(string deviceNo, DateTime beginTime, DateTime endTime);
    }

    public interface ICuringRoomCurrentRepository : IRepository<CuringRoomCurrent, string>
    {
    }
}
