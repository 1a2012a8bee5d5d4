/*
 * Attribute class with no members, derived from BaseAttribute.
 */
namespace ETModel
{
    public class UnitComponentAttribute: BaseAttribute
    {
    }
}
