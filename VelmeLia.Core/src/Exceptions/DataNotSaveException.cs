/*
 * Local-save error. Without arguments it uses a fixed message saying local data could not be
 * saved.
 */
namespace VelmeLia.Core.Exceptions
{
    public class DataNotSaveException : BaseException
    {
        public DataNotSaveException(string message) : base(message)
        {

        }

        public DataNotSaveException() : base("Não foi possivel salvar as informações localmente") { }
    }
}
