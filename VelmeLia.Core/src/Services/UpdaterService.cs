/*
 * Runs a cacheable source's refresh and then records the finishing time in Preferences under its
 * CacheName. No time is recorded if the refresh throws or the name is empty.
 */
using VelmeLia.Core.Services.Interfaces;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System;

namespace VelmeLia.Core.Services
{
    public class UpdaterService : IUpdateService
    {
        private void UpdateDateLastCache(string cacheName)
        {
            if (string.IsNullOrEmpty(cacheName)) return;

            Preferences.Set(cacheName, DateTime.Now);
        }

        public async Task Run(ICacheable cacheable)
        {
            await cacheable.CachedData();
            UpdateDateLastCache(cacheable.CacheName);
        }
    }
}
