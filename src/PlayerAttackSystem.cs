/*
 * On the client, turns the local player's attack input into a capsule overlap in front of the
 * player and queues networked requests. The attacker gets a slash effect and a self-knockback.
 * Each other entity hit gets a soul-orphaning request, a knockback and a local hit effect. All of
 * it is recorded in one command buffer and played back after the loop.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.Physics;
using Unity.Transforms;

[BurstCompile]
[WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
internal partial struct PlayerAttackSystem : ISystem
{
  public void OnCreate(ref SystemState state)
  {
    state.RequireForUpdate<PlayerInput>();
  }

  [BurstCompile]
  public void OnUpdate(ref SystemState state)
  {
    var ecb = new EntityCommandBuffer(Allocator.Temp);
    // Only the ghost owned by this client is processed, so remote players' inputs never trigger
    // attacks here.
    foreach (var (playerInput, playerTransform, ghostInstance, entity) in SystemAPI.Query<RefRW<PlayerInput>, RefRO<LocalTransform>, RefRO<GhostInstance>>().WithAll<GhostOwnerIsLocal>().WithEntityAccess())
    {
      if (playerInput.ValueRO.IsAttacking)
      {
        var playerForward = playerTransform.ValueRO.Forward();
        // Both capsule ends sit one unit ahead of the player, offset one unit right and left, so
        // with radius 2 the overlap covers a broad band across the front.
        var attackStart = playerTransform.ValueRO.Position + playerForward;
        attackStart += playerTransform.ValueRO.Right();
        var attackEnd = playerTransform.ValueRO.Position + playerForward;
        attackEnd -= playerTransform.ValueRO.Right();

        NativeList<DistanceHit> allHits = new NativeList<DistanceHit>(Allocator.Temp);
        var collisionWorld = SystemAPI.GetSingleton<PhysicsWorldSingleton>();
        var collisionFilter = new CollisionFilter
        {
          BelongsTo = ~0u,
          CollidesWith = 1u,
        };
        collisionWorld.OverlapCapsule(attackStart, attackEnd, 2f, ref allHits, collisionFilter);
        var attackVFXEntity = ecb.CreateEntity();
        ecb.AddComponent(attackVFXEntity, new SpawnVFXRequest
        {
          Effect = RRVFX.ScytheSlash,
          Location = playerTransform.ValueRO.Position,
          Rotation = playerTransform.ValueRO.Rotation,
        });
        ecb.AddComponent<SendRpcCommandRequest>(attackVFXEntity);

        {
          // add knockback to caster, player that attacked
          var knockbackRequestRPCEntity = ecb.CreateEntity();
          // The caster is pushed along its camera's forward (the rotated +Z axis) with strength
          // 15, weaker than the 22 applied to targets below.
          ecb.AddComponent(knockbackRequestRPCEntity, new ApplyKnockbackToPlayerRequestRPC
          {
            PlayerGhostID = ghostInstance.ValueRO.ghostId,
            KnockbackDirection = math.mul(playerInput.ValueRO.ClientCameraRotation, new float3(0f, 0f, 1f)),
            Strength = 15f,
          });
          ecb.AddComponent<SendRpcCommandRequest>(knockbackRequestRPCEntity);
        }

        foreach (var hit in allHits)
        {
          var hitEntity = hit.Entity;
          if (hitEntity != entity)
          {
            // orphan souls
            {

              var orphanSoulsRequestRPCEntity = ecb.CreateEntity();
              // Each hit entity must carry PlayerSoulGroup, and the group entity it references
              // must carry GhostInstance; the request names that group by its ghost id with an
              // amount of 3.
              ecb.AddComponent(orphanSoulsRequestRPCEntity, new OrphanSoulsRequestRPC
              {
                GroupID = state.EntityManager.GetComponentData<GhostInstance>(state.EntityManager.GetComponentData<PlayerSoulGroup>(hit.Entity).MySoulGroup).ghostId,
                Amount = 3,
              });
              ecb.AddComponent<SendRpcCommandRequest>(orphanSoulsRequestRPCEntity);
            }

            // add knockback
            var hitKnockbackRequestRPCEntity = ecb.CreateEntity();
            // Direction points from attacker to target; normalizesafe yields zero instead of NaN
            // when both positions coincide.
            var knockbackDirection = math.normalizesafe(state.EntityManager.GetComponentData<LocalTransform>(hitEntity).Position - playerTransform.ValueRO.Position);
            ecb.AddComponent(hitKnockbackRequestRPCEntity, new ApplyKnockbackToPlayerRequestRPC
            {
              PlayerGhostID = state.EntityManager.GetComponentData<GhostInstance>(hitEntity).ghostId,
              KnockbackDirection = knockbackDirection,
              Strength = 22f,
            });
            ecb.AddComponent<SendRpcCommandRequest>(hitKnockbackRequestRPCEntity);

            // spawn vfx at hit position
            var spawnVFXEntity = ecb.Instantiate(SystemAPI.GetSingleton<VFXPrefabs>().HitVFXPrefabEntity);
            // The hit effect is instantiated locally from the VFXPrefabs singleton rather than
            // sent as an RPC, and placed at the target's position.
            ecb.SetComponent(spawnVFXEntity, new LocalTransform
            {
              Position = state.EntityManager.GetComponentData<LocalTransform>(hitEntity).Position,
              Rotation = quaternion.identity,
              Scale = 1f,
            });
          }
        }

        allHits.Dispose();
        // Recording the attack time and clearing IsAttacking keeps the same input from triggering
        // another attack on the next update.
        playerInput.ValueRW.LastAttackedAt = state.WorldUnmanaged.Time.ElapsedTime;
        playerInput.ValueRW.IsAttacking = false;
      }
    }

    // Playback happens after the loop because structural changes are not allowed while iterating
    // the query.
    ecb.Playback(state.EntityManager);
    ecb.Dispose();
  }
}
