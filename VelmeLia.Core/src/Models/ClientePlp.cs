/*
 * Pairs a Clientes record with a bought-this-month flag; the empty constructor leaves Cliente
 * null.
 */
using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Models
{
    public class ClientePlp
    {
        public ClientePlp()
        {
        }

        public ClientePlp(Clientes clientes)
        {
            Cliente = clientes;
        }

        public bool IsBuyedInMonth { get; set; }
        public Clientes Cliente { get; set; }
    }
}
