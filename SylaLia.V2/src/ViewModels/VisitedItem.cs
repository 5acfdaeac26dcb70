/*
 * A stored marker holding only the Guid key of an item that has been visited.
 */
using System;
using System.Text.Json.Serialization;
using Campus.API.V2.RestClient.DTOs;

namespace SylaLia.V2.ViewModels
{
    public class VisitedItem : IItemModel<Guid>
    {
        [JsonConstructor]
        public VisitedItem(Guid key)
        {
            Key = key;
        }

        public Guid Key { get; }
    }
}
