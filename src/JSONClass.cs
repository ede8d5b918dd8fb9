/*
 * Declares three empty static classes in the JSONClass namespace.
 */
namespace JSONClass
{
    public static class StaticValue { }
    public static class ActorPoolValue { }
    public static class TraitValue { }
}
