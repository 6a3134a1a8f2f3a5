// Stands in for Unity's Physics: a body is a point with a CollisionFilter.
using Unity.Collections;
using Unity.Entities;
using Unity.Transforms;

namespace Unity.Physics;

public struct CollisionFilter : IComponentData
{
  public uint BelongsTo;
  public uint CollidesWith;
}

public struct DistanceHit
{
  public Entity Entity;
}

public struct PhysicsWorldSingleton : IComponentData
{
  public void OverlapCapsule(float3 start, float3 end, float radius, ref NativeList<DistanceHit> hits, CollisionFilter filter)
  {
    foreach (var (body, transform, entity) in SystemAPI.Query<RefRO<CollisionFilter>, RefRO<LocalTransform>>().WithEntityAccess())
    {
      var point = transform.ValueRO.Position;
      var along = Math.Clamp(float3.Dot(point - start, end - start) / (end - start).LengthSquared(), 0f, 1f);
      // Tests one direction only; Unity also needs the query's BelongsTo to meet the body's
      // CollidesWith.
      if (float3.Distance(point, start + along * (end - start)) <= radius && (body.ValueRO.BelongsTo & filter.CollidesWith) != 0)
      {
        hits.Add(new DistanceHit { Entity = entity });
      }
    }
  }
}
