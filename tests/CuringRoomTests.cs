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
        private readonly SqliteConnection _connection = new SqliteConnection("Data Source=:memory:");
        private readonly ServiceProvider _services;

        public CuringRoomTests()
        {
            _connection.Open();
            var services = new ServiceCollection();
            services.Configure<AbpDbContextOptions>(options =>
            {
                options.ConnectionStrings["CuringRoom"] = "Data Source=:memory:";
                options.Configure = (builder, connectionString) => builder.UseSqlite(_connection);
            });
            _services = services.AddApplication<CuringRoomEntityFrameworkCoreModule>().BuildServiceProvider();
            Resolve<CuringRoomDbContext>().Database.EnsureCreated();
        }

        public void Dispose()
        {
            _services.Dispose();
            _connection.Dispose();
        }

        private T Resolve<T>(IServiceProvider scope = null)
        {
            return (scope ?? _services.CreateScope().ServiceProvider).GetRequiredService<T>();
        }

        [Fact]
        public void Module_registers_context_and_repositories()
        {
            Assert.IsType<CuringRoomDbContext>(Resolve<ICuringRoomDbContext>());
            Assert.IsType<CuringRoomRecordRepository>(Resolve<ICuringRoomRecordRepository>());
            Assert.IsType<CuringRoomCurrentRepository>(Resolve<ICuringRoomCurrentRepository>());
            Assert.IsType<CuringRoomClientRepository>(Resolve<ICuringRoomClientRepository>());
            Assert.IsType<CuringRoomAlertSettingRepository>(Resolve<ICuringRoomAlertSettingRepository>());
            Assert.IsType<CuringRoomAlertRecordRepository>(Resolve<ICuringRoomAlertRecordRepository>());
        }
    }
}
