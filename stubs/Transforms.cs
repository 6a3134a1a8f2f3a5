// Stands in for Unity's Transforms package.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms;

public struct LocalTransform : IComponentData
{
  public float3 Position;
  public quaternion Rotation;
  public float Scale;

  public float3 Forward() => math.mul(Rotation, float3.UnitZ);
  public float3 Right() => math.mul(Rotation, float3.UnitX);
}
