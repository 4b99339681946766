/*
 * Defines the multi-tenant device client and a repository contract adding a cache keyed by device
 * number and a lookup of clients by alert id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.CuringRoom.Clients
{
    //客户端(设备)
    public class CuringRoomClient : IMultiTenant
    {
        public Guid Id { get; set; }
        public Guid? TenantId { get; set; }
        public string DeviceNo { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }
        public string Node3 { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Null when no alert is attached; GetListByAlertIdAsync matches on this within the current
        /// tenant.
        /// </summary>
        public Guid? AlertId { get; set; }
        public string AlertName { get; set; }
    }

    public interface ICuringRoomClientRepository : IRepository<CuringRoomClient, Guid>
    {
        Task<CuringRoomClient> GetCacheAsync(string deviceNo);
        Task RemoveCacheAsync(string deviceNo);
        Task<List<CuringRoomClient>> GetListByAlertIdAsync(Guid alertId);
    }
}
