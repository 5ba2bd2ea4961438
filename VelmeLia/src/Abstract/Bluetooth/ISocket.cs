/*
 * Abstracts a Bluetooth socket, with awaitable connect, byte write and flush plus synchronous
 * close calls.
 */
using System.Threading.Tasks;

namespace VelmeLia.Abstract.Bluetooth
{
    public interface ISocket
    {
        bool IsConnected { get; }
        void Close();
        Task Connect();
        Task WriteByte(byte[] bytes);
        void CloseStream();
        Task Flush();
    }
}
