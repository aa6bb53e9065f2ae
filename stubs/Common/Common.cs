// Stand-in for the portal framework's common library (QuaraNo.Common.*): only the members the module calls.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Common
{
    /// <summary>A choice offered to the client, read there as Id and Label.</summary>
    public class KeyValueModel<T>
    {
        public KeyValueModel() { }
        public KeyValueModel(T id, string label) { Id = id; Label = label; }
        public T Id { get; set; }
        public string Label { get; set; }
    }
}

namespace QuaraNo.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();
    }
}

namespace QuaraNo.Common.Caching
{
    public interface ICacheControl
    {
        void ForceUpdate();
    }

    /// <summary>Keeps the output of a method until it times out or is forced to update.</summary>
    public class CacheMethodOutput<T>
    {
        private readonly object sync = new();
        private T value;
        private bool valid;

        public int TimeoutSeconds { get; set; }
        public List<iEntityField> Dependencies { get; set; }
        public bool Blocking { get; set; }
        public DateTime? LastUpdateDateTime { get; private set; }

        public void ForceUpdate() => valid = false;

        public T GetObject(Func<T> method)
        {
            if (Fresh())
            {
                return value;
            }
            if (!Blocking)
            {
                return Store(method());
            }
            lock (sync)
            {
                return Fresh() ? value : Store(method());
            }
        }

        private bool Fresh() => valid && LastUpdateDateTime?.AddSeconds(TimeoutSeconds) > DateTime.Now;

        private T Store(T result)
        {
            valid = true;
            LastUpdateDateTime = DateTime.Now;
            return value = result;
        }
    }
}

namespace QuaraNo.Common.MessageBroker
{
    public interface IMessageBrokerRegisterPersistentStorage
    {
        void Register(object message);
    }

    public interface IMessageBroker
    {
        void Publish<T>(T message);
        void Subscribe<T>(Action<T> handler);
    }

    /// <summary>In-process broker: hands each published message to the subscribers of its type.</summary>
    public class MessageBroker : IMessageBroker
    {
        private readonly IMessageBrokerRegisterPersistentStorage storage;
        private readonly ConcurrentDictionary<Type, List<Action<object>>> subscribers = new();

        public MessageBroker(IMessageBrokerRegisterPersistentStorage storage) { this.storage = storage; }

        public void Publish<T>(T message)
        {
            storage?.Register(message);
            if (subscribers.TryGetValue(typeof(T), out var handlers))
            {
                lock (handlers)
                {
                    handlers.ToList().ForEach(h => h(message));
                }
            }
        }

        public void Subscribe<T>(Action<T> handler)
        {
            var handlers = subscribers.GetOrAdd(typeof(T), _ => new List<Action<object>>());
            lock (handlers)
            {
                handlers.Add(m => handler((T)m));
            }
        }
    }
}

namespace QuaraNo.Common.Threading
{
    public interface ILock<TEntity, TKey>
    {
        /// <summary>Runs the action while holding the lock of the key, waiting for it at most the default time.</summary>
        void DefaultWaitForLock(TKey key, Action<CancellationToken> action);
    }

    /// <summary>A lock per key.</summary>
    public class Lock<TEntity, TKey> : ILock<TEntity, TKey>
    {
        private readonly ConcurrentDictionary<TKey, SemaphoreSlim> locks = new();
        private static readonly TimeSpan DefaultWait = TimeSpan.FromSeconds(30);

        public void DefaultWaitForLock(TKey key, Action<CancellationToken> action)
        {
            var semaphore = locks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
            using var cancellation = new CancellationTokenSource(DefaultWait);
            if (!semaphore.Wait(DefaultWait))
            {
                throw new TimeoutException($"Lock on {typeof(TEntity).Name} {key} not acquired");
            }
            try
            {
                action(cancellation.Token);
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}

namespace QuaraNo.Common.Imaging
{
    public enum ThumbnailScaling
    {
        None,
    }
}

namespace QuaraNo.Common.IO
{
    public class IOHelper
    {
        public bool DirectoryExists(string path) => Directory.Exists(path);

        public void MoveFile(string source, string destination) => File.Move(source, destination, true);
    }

    public static class PathHelpers
    {
        public static FileInfo FileInfo(string path) => new FileInfo(path);

        public static string Normalize(params string[] parts) => Path.GetFullPath(Path.Combine(parts));
    }
}

namespace QuaraNo.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurationSettingAttribute : Attribute
    {
        public string AppSetting { get; set; }
        public object DefaultValue { get; set; }
    }

    /// <summary>Fills each [ConfigurationSetting] property from the named configuration section, or with its default.</summary>
    public abstract class SettingsHelperBase
    {
        protected SettingsHelperBase(string section, IConfiguration configuration)
        {
            foreach (var property in GetType().GetProperties())
            {
                var setting = property.GetCustomAttribute<ConfigurationSettingAttribute>();
                if (setting == null)
                {
                    continue;
                }
                var text = configuration.GetSection(section)[setting.AppSetting];
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = text == null ? setting.DefaultValue
                    : type.IsEnum ? Enum.Parse(type, text, true)
                    : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                property.GetSetMethod(true).Invoke(this, new[] { value });
            }
        }
    }
}
