/*
 * Three sort states for a column: ascending, descending or none.
 */
namespace Altatia.Frontend.Composites
{
    internal enum SortOrder
    {
        ASCENDING, DESCENDING, NONE
    }
}
