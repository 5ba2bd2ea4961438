/*
 * Declares Generate, whose quantity defaults to 1, and ToImage returning a string.
 */
namespace VelmeLia.Core.Interfaces
{
    public interface IPDFReport
    {
        string ToImage();
        void Generate(int quantity = 1);
    }
}
