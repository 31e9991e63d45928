/*
 * The name, type and colour of an activity type, plus its JSON form.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IGeneralActivityType
    {
        // Properties
        String Name { get; }
        ActivityType Type { get; }
        String RGBA { get; }

        string GetJsonFormat();
    }
}
