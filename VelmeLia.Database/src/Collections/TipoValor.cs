/*
 * Says whether a discount or addition in Itens or Pedidos is a percentage or a fixed amount.
 */
namespace VelmeLia.Database.Collections
{
    public enum TipoValor
    {
        Porcentagem,
        Valor
    }
}
