// Stand-in for the outside authorization SDK: a time-limited in-memory cache keyed by call name and parameters.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace PelveTix.Auth.Contract.Services
{
    public class AuthContractCacheSettings
    {
        public bool Enabled { get; set; }
        public bool CacheDebugLog { get; set; }
        public int ExpireTimeInSeconds { get; set; }
    }

    public class AuthContractCacheBaseAppService
    {
        private readonly IAuthContractLogger _logger;
        private readonly AuthContractCacheSettings _settings;
        private readonly IAuthContractDateTimeProvider _dateTimeProvider;
        private readonly ConcurrentDictionary<string, Tuple<DateTime, object>> _entries = new ConcurrentDictionary<string, Tuple<DateTime, object>>();

        public AuthContractCacheBaseAppService(IAuthContractLogger logger, AuthContractCacheSettings settings, IAuthContractDateTimeProvider dateTimeProvider)
        {
            _logger = logger;
            _settings = settings;
            _dateTimeProvider = dateTimeProvider;
        }

        protected void Add(string name, IEnumerable<Tuple<string, string>> pms, object value)
        {
            if (_settings.Enabled)
            {
                _entries[GetKey(name, pms)] = Tuple.Create(_dateTimeProvider.UtcNow, value);
            }
        }

        protected T TryGet<T>(string name, IEnumerable<Tuple<string, string>> pms) where T : class
        {
            var key = GetKey(name, pms);
            Tuple<DateTime, object> entry;
            if (_settings.Enabled && _entries.TryGetValue(key, out entry) &&
                _dateTimeProvider.UtcNow - entry.Item1 <= TimeSpan.FromSeconds(_settings.ExpireTimeInSeconds))
            {
                DebugLog("Cache hit: " + key);
                return (T)entry.Item2;
            }
            DebugLog("Cache miss: " + key);
            return null;
        }

        private static string GetKey(string name, IEnumerable<Tuple<string, string>> pms)
        {
            return name + "(" + string.Join(",", pms.Select(x => x.Item1 + "=" + x.Item2)) + ")";
        }

        private void DebugLog(string message)
        {
            if (_settings.CacheDebugLog)
            {
                _logger.LogDebug(message);
            }
        }
    }
}
