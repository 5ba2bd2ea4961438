/*
 * Links a client id to a seller id as plain integers, with no key attributes.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class VendedoresCliente
    {
        public int Id { get; set; }
        public int IdCliente { get; set; }
        public int IdVendedor { get; set; }
    }
}
