/*
 * Normal is 0, so it is the enum's default value; the explicit numbers keep stored integers fixed.
 */
namespace VelmeLia.Core.Models
{
    public enum ePromocaoTipo
    {
        Normal = 0,
        Quantidade = 1,
    }
}
