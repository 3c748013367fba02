using System;

public static class StringUtils
{
    /// <summary>
    /// The type's own name without namespace, e.g. the menu name a screen is displayed by.
    /// </summary>
    public static string GetTypeString(Type type)
    {
        return type.Name;
    }
}
