/*
 * A tag with an identifier and text that can render itself as JSON.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface ITag : IJson
    {
        // Properties
        int ID { get; }
        String TagValue { get; }
    }
}
