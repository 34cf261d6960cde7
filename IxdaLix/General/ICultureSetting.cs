using System;

namespace IxdaLix.General
{
    /// <summary>
    /// A named, typed value kept for one culture by CultureSettings.
    /// </summary>
    public interface ICultureSetting
    {
        string Name { get; }
        Type Type { get; }
        object Value { get; }
    }
}
