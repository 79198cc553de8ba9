/*
 * Empty common base type that the event report classes derive from.
 */
namespace Jalmeria.EventReport
{
    public abstract class AbstractReport
    {
    }
}
