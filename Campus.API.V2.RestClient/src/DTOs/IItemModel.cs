using System;

namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// The out variance lets an IItemModel&lt;Guid&gt; be used wherever a wider key type is
    /// expected. Keys must be equatable so that items can be compared by key.
    /// </summary>
    /// <summary>
    /// Non-generic base of every keyed model.
    /// </summary>
    public interface IItemModel
    {
    }

    public interface IItemModel<out TKey> : IItemModel where TKey : IEquatable<TKey>
    {
        TKey Key { get; }
    }
}
