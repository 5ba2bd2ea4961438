/*
 * Data-retrieval error, whose text becomes both Message and DisplayMessage.
 */
namespace VelmeLia.Core.Exceptions
{
    public class GetDataException : BaseException
    {
        public GetDataException(string message) : base(message)
        {

        }
    }
}
