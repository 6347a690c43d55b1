/*
 * An empty interface, so implementers take on no members.
 */
namespace Lanvivia.Pattern
{
    public interface IReferenceCount
    {
    }
}
