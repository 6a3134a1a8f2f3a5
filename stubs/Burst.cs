// Stands in for Unity's Burst.
namespace Unity.Burst;

public class BurstCompileAttribute : Attribute;
