/*
 * Caches TestStatusPlain items keyed by Guid using inherited DbCacheHandler logic; implements
 * IUserResource and IClearableResource.
 */
using System;
using System.Text.Json;
using Campus.Common.SharedHelpers.Models;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Services.ItemsCache
{
    public class TestStatusCacheHandler : DbCacheHandler<Guid, TestStatusPlain, TestStatusCacheItem>, IUserResource, IClearableResource
    {
        public TestStatusCacheHandler(JsonSerializerOptions serializerOptions) : base(serializerOptions)
        {
        }
    }
}
