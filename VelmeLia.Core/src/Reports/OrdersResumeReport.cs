/*
 * PDF report fixed at width 440, with no content override.
 */
namespace VelmeLia.Core.Reports
{
    public class OrdersResumeReport: PDFReport
    {
        public OrdersResumeReport():base(440)
        {

        }
    }
}
