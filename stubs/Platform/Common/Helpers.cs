// Stand-in for the platform's helper classes in Pridavex.AppFoundation.Common: SerializationExtensions
// (one cached XmlSerializer per type) and StringExtender (string tests).
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace Pridavex.AppFoundation.Common
{
    public static class SerializationExtensions
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>The serializer of the type, made once and kept.</summary>
        public static XmlSerializer GetXmlSerializer(this Type type)
        {
            return serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }
    }

    public static class StringExtender
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
