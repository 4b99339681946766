/*
 * Tests the module end to end against in-memory SQLite. The constructor builds the container the
 * way a host does and creates the schema on one open connection, and each test resolves
 * repositories from fresh scopes. Every scope gets its own DbContext and current tenant but shares
 * that connection. So reading through a new scope shows what was really saved, and passing a
 * tenant id shows what the tenant filter lets through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Xunit;
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Zalvotia.Ics.CuringRoom.Enums;
using Zalvotia.Ics.CuringRoom.Records;

namespace Zalvotia.Ics.CuringRoom.Tests
{
    //宿主方式加载模块, 每个测试一个打开的 SQLite 内存连接
    public class CuringRoomTests : IDisposable
    {
        /// <summary>
        /// An in-memory SQLite database lives only while a connection to it is open, so this one
        /// stays open until Dispose.
        /// </summary>
        private readonly SqliteConnection _connection = new SqliteConnection("Data Source=:memory:");
        private readonly ServiceProvider _services;

        public CuringRoomTests()
        {
            _connection.Open();
            var services = new ServiceCollection();
            services.Configure<AbpDbContextOptions>(options =>
            {
                options.ConnectionStrings["CuringRoom"] = "Data Source=:memory:";
                // The connection string is not used; handing every DbContext the one open
                // connection makes all scopes share the same database.
                options.Configure = (builder, connectionString) => builder.UseSqlite(_connection);
            });
            _services = services.AddApplication<CuringRoomEntityFrameworkCoreModule>().BuildServiceProvider();
            // xUnit builds a new instance for each test, so each test starts from empty tables.
            Resolve<CuringRoomDbContext>().Database.EnsureCreated();
        }

        public void Dispose()
        {
            _services.Dispose();
            _connection.Dispose();
        }

        //新的 DI 作用域, 当前租户为 tenantId
        private T Resolve<T>(Guid? tenantId = null)
        {
            var scope = _services.CreateScope().ServiceProvider;
            // The disposable from Change is not kept, so the tenant stays set for the whole scope;
            // null leaves no tenant.
            scope.GetRequiredService<ICurrentTenant>().Change(tenantId);
            return scope.GetRequiredService<T>();
        }

        [Fact]
        public void Module_registers_context_and_repositories()
        {
            // Each interface resolves to its concrete class because AddRepository maps every
            // interface of a repository onto the same scoped instance.
            Assert.IsType<CuringRoomDbContext>(Resolve<ICuringRoomDbContext>());
            Assert.IsType<CuringRoomRecordRepository>(Resolve<ICuringRoomRecordRepository>());
            Assert.IsType<CuringRoomCurrentRepository>(Resolve<ICuringRoomCurrentRepository>());
            Assert.IsType<CuringRoomClientRepository>(Resolve<ICuringRoomClientRepository>());
            Assert.IsType<CuringRoomAlertSettingRepository>(Resolve<ICuringRoomAlertSettingRepository>());
            Assert.IsType<CuringRoomAlertRecordRepository>(Resolve<ICuringRoomAlertRecordRepository>());
        }
        [Fact]
        public void Schema_follows_prefix_and_options()
        {
            var model = Resolve<CuringRoomDbContext>().Model;
            Assert.Equal(64, model.FindEntityType(typeof(CuringRoomClient)).FindProperty("DeviceNo").GetMaxLength());
            Assert.Contains(model.FindEntityType(typeof(CuringRoomRecord)).GetIndexes(), x => x.Properties.Single().Name == "ClientTime");
            var builder = new ModelBuilder();
            // The prefix is static and read while the model is configured, so it is set just
            // around the call and put back at once, which keeps other models in the process
            // unprefixed.
            CuringRoomDbProperties.DbTablePrefix = "Ics";
            builder.ConfigureCuringRoom();
            CuringRoomDbProperties.DbTablePrefix = "";
            // All five domain entity types get the prefix.
            Assert.Equal(5, builder.Model.GetEntityTypes().Count(x => x.GetTableName().StartsWith("IcsCuringRoom")));
            // Options passed to the call override the static defaults: prefix T and schema cr give
            // table TCuringRoomAlertRecords in schema cr.
            builder.ConfigureCuringRoom(options => { options.TablePrefix = "T"; options.Schema = "cr"; });
            var alertRecords = builder.Model.FindEntityType(typeof(CuringRoomAlertRecord));
            Assert.Equal(("TCuringRoomAlertRecords", "cr"), (alertRecords.GetTableName(), alertRecords.GetSchema()));
        }

        [Fact]
        public async Task GetAllListAsync_gives_one_device_in_range_oldest_first()
        {
            var records = Resolve<ICuringRoomRecordRepository>();
            var begin = new DateTime(2026, 12, 1);
            // Hours from midnight, inserted out of order: 2, 0, 1 on D2, 3 and -1.
            foreach (var (deviceNo, hours) in new[] { ("D1", 2), ("D1", 0), ("D2", 1), ("D1", 3), ("D1", -1) })
            {
                await records.InsertAsync(new CuringRoomRecord { DeviceNo = deviceNo, ClientTime = begin.AddHours(hours) });
            }
            var list = await records.GetAllListAsync("D1", begin, begin.AddHours(3));
            // Only hours 0 and 2 come back, in time order: the range includes its start, excludes
            // its end at hour 3, and leaves out -1 and device D2.
            Assert.Equal(new[] { 0, 2 }, list.Select(x => (x.ClientTime - begin).Hours));
        }

        [Fact]
        public async Task Current_is_stored_read_and_updated_by_string_id()
        {
            await Resolve<ICuringRoomCurrentRepository>().InsertAsync(new CuringRoomCurrent { Id = "D1-N1", NodeNo = "N1" });
            var currents = Resolve<ICuringRoomCurrentRepository>();
            var current = await currents.GetAsync("D1-N1");
            current.NodeNo = "N2";
            await currents.UpdateAsync(current);
            Assert.Equal("N2", (await Resolve<ICuringRoomCurrentRepository>().GetAsync("D1-N1")).NodeNo);
        }

        [Fact]
        public async Task Client_cache_is_shared_by_tenants_until_removed()
        {
            var clients = Resolve<ICuringRoomClientRepository>();
            // Inserted from a scope with no current tenant, for a tenant other than the one
            // reading below.
            var client = await clients.InsertAsync(new CuringRoomClient { TenantId = Guid.NewGuid(), DeviceNo = "D1", Name = "A" });
            var otherTenantId = Guid.NewGuid();
            Func<Task<CuringRoomClient>> getCache = () => Resolve<ICuringRoomClientRepository>(otherTenantId).GetCacheAsync("D1");
            // The reader's tenant differs from the client's, yet the client is found, so this
            // lookup does not depend on the current tenant.
            Assert.Equal("A", (await getCache()).Name);
            client.Name = "B";
            await clients.UpdateAsync(client);
            // The update reaches the database, but the cached copy stays A until RemoveCacheAsync
            // drops it; the next read then loads B.
            Assert.Equal("A", (await getCache()).Name);
            await Resolve<ICuringRoomClientRepository>(otherTenantId).RemoveCacheAsync("D1");
            Assert.Equal("B", (await getCache()).Name);
            Assert.Null(await clients.GetCacheAsync("D9"));
        }

        [Fact]
        public async Task GetListByAlertIdAsync_gives_current_tenants_clients_of_the_alert()
        {
            var tenantId = Guid.NewGuid();
            var alertId = Guid.NewGuid();
            var clients = Resolve<ICuringRoomClientRepository>();
            // Of A, B with another alert, and C in another tenant, only A matches both the tenant
            // and the alert.
            await clients.InsertAsync(new CuringRoomClient { TenantId = tenantId, AlertId = alertId, Name = "A" });
            await clients.InsertAsync(new CuringRoomClient { TenantId = tenantId, AlertId = Guid.NewGuid(), Name = "B" });
            await clients.InsertAsync(new CuringRoomClient { TenantId = Guid.NewGuid(), AlertId = alertId, Name = "C" });
            var list = await Resolve<ICuringRoomClientRepository>(tenantId).GetListByAlertIdAsync(alertId);
            Assert.Equal("A", Assert.Single(list).Name);
        }

        [Fact]
        public async Task Alert_setting_cache_reads_the_database_once()
        {
            var settings = Resolve<ICuringRoomAlertSettingRepository>();
            var setting = await settings.InsertAsync(new CuringRoomAlertSetting { Name = "A" });
            Func<Task<string>> getCachedName = async () => (await Resolve<ICuringRoomAlertSettingRepository>().GetCacheAsync(setting.Id)).Name;
            Assert.Equal("A", await getCachedName());
            setting.Name = "B";
            await settings.UpdateAsync(setting);
            // Each read uses a new scope, so only the cache carries A across the update.
            // SetCacheAsync replaces it with C without touching the database, and after
            // RemoveCacheAsync the next read reloads B.
            Assert.Equal("A", await getCachedName());
            await settings.SetCacheAsync(setting.Id, new CuringRoomAlertSetting { Name = "C" });
            Assert.Equal("C", await getCachedName());
            await settings.RemoveCacheAsync(setting.Id);
            Assert.Equal("B", await getCachedName());
            // An unknown id throws, unlike the client cache, which gives null.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => settings.GetCacheAsync(Guid.NewGuid()));
        }

        [Fact]
        public async Task Alert_record_cache_is_per_alert_type_and_ends_30_minutes_after_EndTime()
        {
            var alertRecords = Resolve<ICuringRoomAlertRecordRepository>();
            var record = new CuringRoomAlertRecord { Id = Guid.NewGuid(), EndTime = DateTime.Now };
            await alertRecords.SetCacheAsync("D1", CuringRoomAlertType.Temperature, record);
            Assert.Equal(record.Id, (await alertRecords.GetCacheAsync("D1", CuringRoomAlertType.Temperature)).Id);
            // Entries are kept per device and alert type, so the Humidity slot is still empty.
            Assert.Null(await alertRecords.GetCacheAsync("D1", CuringRoomAlertType.Humidity));
            // With EndTime 31 minutes back, the 30-minute window after it has already passed, so
            // the entry set below cannot be read.
            record.EndTime = DateTime.Now.AddMinutes(-31);
            await alertRecords.SetCacheAsync("D1", CuringRoomAlertType.Humidity, record);
            Assert.Null(await alertRecords.GetCacheAsync("D1", CuringRoomAlertType.Humidity));
        }

        [Fact]
        public async Task GetEmptyAsync_gives_a_new_unsaved_record()
        {
            var alertRecords = Resolve<ICuringRoomAlertRecordRepository>();
            var record = await alertRecords.GetEmptyAsync();
            Assert.Equal(Guid.Empty, record.Id);
            Assert.NotSame(record, await alertRecords.GetEmptyAsync());
        }

        [Fact]
        public async Task SetCloseAsync_saves_the_closing_fields()
        {
            var alertRecords = Resolve<ICuringRoomAlertRecordRepository>();
            var record = await alertRecords.InsertAsync(new CuringRoomAlertRecord());
            var closerId = Guid.NewGuid();
            var closeTime = new DateTime(2026, 12, 1, 9, 0, 0);
            await alertRecords.SetCloseAsync(record.Id, true, closerId, "张工", closeTime, "已处理");
            var closed = await Resolve<ICuringRoomAlertRecordRepository>().GetAsync(record.Id);
            // Read through a new scope, so all five closing fields must have reached the database.
            Assert.Equal((true, (Guid?)closerId, "张工", (DateTime?)closeTime, "已处理"), (closed.IsClosed, closed.CloserId, closed.CloserName, closed.CloseTime, closed.CloseContent));
            await Assert.ThrowsAsync<KeyNotFoundException>(() => alertRecords.SetCloseAsync(Guid.NewGuid(), true, null, null, closeTime, null));
        }
    }
}
