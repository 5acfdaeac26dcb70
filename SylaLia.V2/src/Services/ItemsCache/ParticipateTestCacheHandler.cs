/*
 * Caches ParticipateTestPlain items keyed by Guid as ParticipateTestCacheItem records using
 * inherited DbCacheHandler logic; implements IUserResource and IClearableResource.
 */
using System;
using System.Text.Json;
using Campus.Common.SharedHelpers.Models;
using SylaLia.V2.Models.Test;

namespace SylaLia.V2.Services.ItemsCache
{
    public class ParticipateTestCacheHandler : DbCacheHandler<Guid, ParticipateTestPlain, ParticipateTestCacheItem>, IUserResource, IClearableResource
    {
        public ParticipateTestCacheHandler(JsonSerializerOptions serializerOptions) : base(serializerOptions)
        {
        }
    }
}
