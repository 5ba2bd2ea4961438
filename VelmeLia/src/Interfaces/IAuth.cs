/*
 * Exposes the current Usuario as a property that can be read and replaced.
 */
using VelmeLia.Database.Models;

namespace VelmeLia.Interfaces
{
    public interface IAuth
    {
        Usuario Usuario { get; set; }
        
    }
}
