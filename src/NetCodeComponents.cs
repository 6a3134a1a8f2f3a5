/*
 * Declares player input and three RPC payloads: a VFX spawn, a knockback for the player with a
 * given ghost id, and a request moving Amount souls out of group GroupID.
 */
using Unity.Mathematics;
using Unity.NetCode;

public struct PlayerInput : IInputComponentData
{
  public bool IsAttacking;
  public double LastAttackedAt;
  public quaternion ClientCameraRotation;
}

public struct SpawnVFXRequest : IRpcCommand
{
  public RRVFX Effect;
  public float3 Location;
  public quaternion Rotation;
}

public struct ApplyKnockbackToPlayerRequestRPC : IRpcCommand
{
  public int PlayerGhostID;
  public float3 KnockbackDirection;
  public float Strength;
}

public struct OrphanSoulsRequestRPC : IRpcCommand
{
  public int GroupID;
  public int Amount;
}
