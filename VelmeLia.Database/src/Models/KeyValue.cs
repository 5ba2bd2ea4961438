/*
 * Plain pair of a string key and a string value.
 */
namespace VelmeLia.Database.Models
{
    public class KeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
