// Stand-in for the company's back-office web service (and the CNPJ and CEP lookups) that the VelmeLia
// app calls; not the real server. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
namespace VelmeLia.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            BackOffice.Create(args).Run();
        }
    }
}
