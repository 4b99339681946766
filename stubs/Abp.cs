// 代替 ABP Framework: 这里的包源没有 Volo.Abp.*, 只写本模块调用的成员
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp
{
    public static class Check
    {
        public static T NotNull<T>(T value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
            return value;
        }
    }

    public static class AbpEntityTypeBuilderExtensions
    {
        //按约定映射: 多租户实体的 TenantId
        public static void ConfigureByConvention(this EntityTypeBuilder b)
        {
            if (typeof(IMultiTenant).IsAssignableFrom(b.Metadata.ClrType))
            {
                b.Property<Guid?>(nameof(IMultiTenant.TenantId)).IsRequired(false);
            }
        }
    }

    //Dispose 时执行一个动作
    internal class DisposeAction : IDisposable
    {
        private readonly Action _action;

        public DisposeAction(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            _action();
        }
    }
}

namespace Volo.Abp.Modularity
{
    public abstract class AbpModule
    {
        public virtual void ConfigureServices(ServiceConfigurationContext context)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DependsOnAttribute : Attribute
    {
        public Type[] DependedTypes { get; }

        public DependsOnAttribute(params Type[] dependedTypes)
        {
            DependedTypes = dependedTypes;
        }
    }

    public class ServiceConfigurationContext
    {
        public IServiceCollection Services { get; }

        public ServiceConfigurationContext(IServiceCollection services)
        {
            Services = services;
        }
    }

    public static class AbpModuleServiceCollectionExtensions
    {
        //宿主调用: 加载模块及其依赖, 每个模块一次, 依赖在前
        public static IServiceCollection AddApplication<TModule>(this IServiceCollection services)
            where TModule : AbpModule
        {
            var context = new ServiceConfigurationContext(services);
            foreach (var moduleType in SortByDependency(typeof(TModule), new List<Type>()))
            {
                ((AbpModule)Activator.CreateInstance(moduleType)).ConfigureServices(context);
            }
            return services;
        }

        private static List<Type> SortByDependency(Type moduleType, List<Type> sorted)
        {
            if (!sorted.Contains(moduleType))
            {
                foreach (var dependency in moduleType.GetCustomAttributes<DependsOnAttribute>().SelectMany(x => x.DependedTypes))
                {
                    SortByDependency(dependency, sorted);
                }
                sorted.Add(moduleType);
            }
            return sorted;
        }
    }
}
