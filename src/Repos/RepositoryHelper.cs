/*
 * Declares an empty internal class in the repository namespace, with no members.
 */
namespace Simulator.Repos
{
    class RepositoryHelper
    {
    }
}
