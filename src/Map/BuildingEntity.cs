/*
 * Declares an empty internal class with no fields or methods.
 */
namespace Jalmeria.Map {

internal class BuildingEntity
{
}
}
