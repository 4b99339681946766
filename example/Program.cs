/*
 * Wires the curing-room EF Core module to a SQLite file by hand and runs one pass through the
 * record, client and alert-record repositories, printing the results. All services come from one
 * DI scope, so every call shares one DbContext and one current tenant, which is never set. The
 * schema has to exist before the first repository call, so it is created right after the scope.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Zalvotia.Ics.CuringRoom.Records;

namespace Zalvotia.Ics.CuringRoom.Example
{
    //宿主: 加载模块, 用 SQLite 文件建库, 调几个仓储方法
    public static class Program
    {
        public static async Task Main()
        {
            // EnsureCreatedAsync leaves an existing database untouched, so the file is deleted
            // first to get a fresh schema on each run; a missing file is not an error.
            File.Delete("curing-room.db");
            var services = new ServiceCollection();
            services.Configure<AbpDbContextOptions>(options =>
            {
                // Looked up by the context's connection-string name when a DbContext is first
                // built; a key that does not match makes that lookup throw.
                options.ConnectionStrings["CuringRoom"] = "Data Source=curing-room.db";
                options.Configure = (builder, connectionString) => builder.UseSqlite(connectionString);
            });
            services.AddApplication<CuringRoomEntityFrameworkCoreModule>();
            using var scope = services.BuildServiceProvider().CreateScope();
            var provider = scope.ServiceProvider;
            await provider.GetRequiredService<CuringRoomDbContext>().Database.EnsureCreatedAsync();

            var records = provider.GetRequiredService<ICuringRoomRecordRepository>();
            var begin = new DateTime(2026, 12, 1, 8, 0, 0);
            for (var i = 0; i < 4; i++)
            {
                // Times go backwards from 11:00: N0 11:00, N1 10:00, N2 on device D2 09:00, N3
                // 08:00.
                await records.InsertAsync(new CuringRoomRecord { DeviceNo = i == 2 ? "D2" : "D1", NodeNo = "N" + i, ClientTime = begin.AddHours(3 - i) });
            }
            // D1 from 08:00 to 11:00 with the end excluded, so this prints N3 08:00 then N1 10:00,
            // oldest first.
            foreach (var record in await records.GetAllListAsync("D1", begin, begin.AddHours(3)))
            {
                Console.WriteLine($"record {record.DeviceNo} {record.NodeNo} {record.ClientTime:HH:mm}");
            }

            var alertId = Guid.NewGuid();
            var clients = provider.GetRequiredService<ICuringRoomClientRepository>();
            await clients.InsertAsync(new CuringRoomClient { DeviceNo = "D1", Name = "一号养护室", AlertId = alertId });
            var client = await clients.GetCacheAsync("D1");
            Console.WriteLine($"client {client.DeviceNo} {client.Name}, alert clients: {(await clients.GetListByAlertIdAsync(alertId)).Count}");

            var alertRecords = provider.GetRequiredService<ICuringRoomAlertRecordRepository>();
            var alertRecord = await alertRecords.GetEmptyAsync();
            alertRecord.ClientId = client.Id;
            await alertRecords.InsertAsync(alertRecord);
            var closed = await alertRecords.SetCloseAsync(alertRecord.Id, true, null, "张工", DateTime.Now, "已处理");
            Console.WriteLine($"alert closed {closed.IsClosed} by {closed.CloserName}: {closed.CloseContent}");
        }
    }
}
