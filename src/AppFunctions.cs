/*
 * Declares an empty public class in the DRVClean namespace.
 */
namespace DRVClean
{
    public class AppFunctions
    {
    }
}
