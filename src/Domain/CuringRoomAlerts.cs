/*
 * Declares the alert model: an alert type, alert settings, alert records and repository contracts
 * that add cache operations to plain repository access. Alert records are multi-tenant, so
 * repository queries filter them by the current tenant; settings are not. Settings are cached by
 * id and alert records by device number together with alert type. SetCloseAsync closes a record by
 * id, storing who closed it, when and why.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.CuringRoom.Enums;

namespace Zalvotia.Ics.CuringRoom.Enums
{
    //报警类型
    public enum CuringRoomAlertType
    {
        /// <summary>
        /// Temperature is 0 and Humidity 1; each type keeps its own cached alert record per device.
        /// </summary>
        Temperature,
        Humidity
    }
}

namespace Zalvotia.Ics.CuringRoom.Alerts
{
    //报警设置
    public class CuringRoomAlertSetting
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string MsnNumbers { get; set; }
        public string MsgTemplate { get; set; }
    }

    //报警记录
    public class CuringRoomAlertRecord : IMultiTenant
    {
        public Guid Id { get; set; }
        public Guid? TenantId { get; set; }
        public Guid ClientId { get; set; }
        public string ClientName { get; set; }
        public string AlertName { get; set; }
        public CuringRoomAlertType AlertType { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsClosed { get; set; }
        public Guid? CloserId { get; set; }
        public string CloserName { get; set; }
        public DateTime? CloseTime { get; set; }
        public string CloseContent { get; set; }

        /// <summary>
        /// A new object on each call with every field at its default: Guid.Empty ids, Temperature,
        /// IsClosed false, DateTime.MinValue times and null closer fields.
        /// </summary>
        public static CuringRoomAlertRecord GetDefault()
        {
            return new CuringRoomAlertRecord();
        }
    }

    public interface ICuringRoomAlertSettingRepository : IRepository<CuringRoomAlertSetting, Guid>
    {
        Task<CuringRoomAlertSetting> GetCacheAsync(Guid id);
        Task RemoveCacheAsync(Guid id);
        Task SetCacheAsync(Guid id, CuringRoomAlertSetting entity);
    }

    public interface ICuringRoomAlertRecordRepository : IRepository<CuringRoomAlertRecord, Guid>
    {
        Task<CuringRoomAlertRecord> GetCacheAsync(string deviceNo, CuringRoomAlertType alertType);
        Task SetCacheAsync(string deviceNo, CuringRoomAlertType alertType, CuringRoomAlertRecord entity);
        Task<CuringRoomAlertRecord> GetEmptyAsync();
        Task<CuringRoomAlertRecord> SetCloseAsync(Guid id, bool isClose, Guid? closerId, string closerName, DateTime closeTime, string closeContent);
    }
}
