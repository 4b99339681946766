// 代替 ABP Framework: 这里的包源没有 Volo.Abp.*, 只写本模块调用的成员
using System;
using System.Collections.Generic;

namespace Volo.Abp.Data
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class ConnectionStringNameAttribute : Attribute
    {
        public string Name { get; }

        public ConnectionStringNameAttribute(string name)
        {
            Name = name;
        }
    }

    public interface IDataFilter
    {
        IDisposable Disable<TFilter>() where TFilter : class;

        bool IsEnabled<TFilter>() where TFilter : class;
    }

    //每个 DI 作用域一份
    public class DataFilter : IDataFilter
    {
        private readonly HashSet<Type> _disabled = new HashSet<Type>();

        public IDisposable Disable<TFilter>() where TFilter : class
        {
            var changed = _disabled.Add(typeof(TFilter));
            return new DisposeAction(() =>
            {
                if (changed)
                {
                    _disabled.Remove(typeof(TFilter));
                }
            });
        }

        public bool IsEnabled<TFilter>() where TFilter : class
        {
            return !_disabled.Contains(typeof(TFilter));
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }

    public interface ICurrentTenant
    {
        Guid? Id { get; }

        IDisposable Change(Guid? id);
    }

    //每个 DI 作用域一份
    public class CurrentTenant : ICurrentTenant
    {
        public Guid? Id { get; private set; }

        public IDisposable Change(Guid? id)
        {
            var parentId = Id;
            Id = id;
            return new DisposeAction(() => Id = parentId);
        }
    }
}
