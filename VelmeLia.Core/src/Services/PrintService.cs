/*
 * Declares a service with only an empty parameterless constructor.
 */
using VelmeLia.Core.Models;
using VelmeLia.Core.Reports;

namespace VelmeLia.Core.Services
{
    public class PrintService
    {
        public PrintService()
        {
        }
    }
}
