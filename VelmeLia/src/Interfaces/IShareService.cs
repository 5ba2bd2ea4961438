/*
 * Declares two PDF actions, share and open, each taking file, subject and text.
 */
namespace VelmeLia.Interfaces
{
    public interface IShareService
    {
        void SharePDF(string file, string subject, string text);
        void OpenPDF(string file, string subject, string text);
    }
}
