/*
 * Generic type constrained to System.Type, holding one private Response property.
 */
namespace VelmeLia.Models
{
    public class SyncResponse<T> where T : System.Type
    {
        private T Response { get; set; }
    }
}
