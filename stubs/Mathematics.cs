// Stands in for Unity's Mathematics package with System.Numerics.
global using float3 = System.Numerics.Vector3;
global using quaternion = System.Numerics.Quaternion;

namespace Unity.Mathematics;

public static class math
{
  extension(quaternion)
  {
    public static quaternion identity => quaternion.Identity;
  }

  public static float3 mul(quaternion rotation, float3 vector) => float3.Transform(vector, rotation);
  /// <summary>
  /// Unity's version also returns zero for vectors of tiny nonzero length.
  /// </summary>
  public static float3 normalizesafe(float3 vector) => vector == default ? default : float3.Normalize(vector);
}
