// Stand-in for the Azure Mobile Services client (Microsoft.WindowsAzure.MobileServices): the
// attribute that marks a record's version property.
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    [AttributeUsage(AttributeTargets.Property)]
    public class VersionAttribute : Attribute
    {
    }
}
