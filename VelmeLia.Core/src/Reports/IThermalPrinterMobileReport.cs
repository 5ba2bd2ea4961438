/*
 * Declares a single method that produces the report as a byte array.
 */
namespace VelmeLia.Core.Reports
{
    public interface IThermalPrinterMobileReport
    {
        byte[] GenerateThermalReport();
    }
}
