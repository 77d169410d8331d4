/*
 * Empty marker attribute with no members; only its presence on a class carries meaning.
 */
using System;

namespace EnigmaticThunder.Util
{
    /// <summary>
    /// Only classes can carry it, and at most once each.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute
    {
    }
}
