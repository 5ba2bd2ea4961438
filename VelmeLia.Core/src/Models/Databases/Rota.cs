/*
 * Route entry pairing a customer reference with a weekday number, mapped to JSON and stored
 * through LiteDB.
 */
using LiteDB;

using Newtonsoft.Json;

using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Models.Databases
{
    public class Rota
    {
        public Rota()
        {
            if (Cliente == null)
                Cliente = new Clientes();
        }

        /// <summary>
        /// Has no field of its own: JSON "iCliente" writes Cliente.Id on the Clientes created by
        /// the constructor.
        /// </summary>
        [JsonProperty("iCliente")]
        public int IdCliente
        {
            get => Cliente.Id;
            set => Cliente.Id = value;
        }

        /// <summary>
        /// BsonRef("Clientes") makes LiteDB store a reference into the Clientes collection instead
        /// of embedding the customer.
        /// </summary>
        [BsonRef("Clientes")]
        public Clientes Cliente { get; set; }

        [JsonProperty("iDiaSemana")]
        public int DiaDaSemana { get; set; }
    }
}
