/*
 * Contract for an error-report page: it lays out its content and disposes it.
 */
namespace Altatia.Frontend.ErrorReport
{
    internal interface IPage
    {
        void Layout();

        void Dispose();
    }
}
