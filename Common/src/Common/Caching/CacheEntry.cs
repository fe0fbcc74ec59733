/*
 * Turns objects into XML text and back with one shared Serializer; Serialize names the root
 * element Data by default, and Deserialize parses the text first.
 */
using Calbedex.Shared.Xml;
using System.Xml.Linq;

namespace Common.Caching
{
    public class CacheEntry<T> : Serializable<T> where T : new()
    {
        private static Serializer Serializer = new Serializer();

        public static string Serialize(object o, string name = "Data")
        {
            return Serializer.Serialize(o, name).ToString();
        }

        public static T Deserialize(string s)
        {
            return Serializer.Deserialize<T>(XElement.Parse(s));
        }
    }
}
