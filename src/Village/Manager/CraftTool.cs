/*
 * Map tool that behaves exactly like DefaultTool and adds no members.
 */
namespace Jalmeria.Village.Manager
{
    public class CraftTool : DefaultTool
    {
    }
}
