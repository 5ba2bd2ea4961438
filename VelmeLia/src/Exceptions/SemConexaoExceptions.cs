/*
 * Exception raised when there is no internet connection, carrying the URL and process name next to
 * a fixed message.
 */
namespace VelmeLia.Exceptions
{
    public class SemConexaoExceptions : Core.Exceptions.BaseException
    {
        public string Url { get; set; }
        public string Processo { get; set; }
        public SemConexaoExceptions(string url, string processo) : base("Sem conexão com a internet")
        {
            this.Url = url;
            this.Processo = processo;
        }
    }
}
