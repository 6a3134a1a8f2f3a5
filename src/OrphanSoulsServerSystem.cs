/*
 * On the server, handles each received OrphanSoulsRequestRPC. Every soul-buffer entity whose ghost
 * id equals GroupID gets an empty new group, and its first Amount souls are marked with
 * ChangeSoulGroup pointing there. The request is destroyed even when nothing matched.
 */
using System.Linq;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;

[WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation)]
public partial class OrphanSoulsServerSystem : SystemBase
{
  protected override void OnUpdate()
  {
    var ecb = new EntityCommandBuffer(Allocator.Temp);
    foreach (var (request, requestEntity) in SystemAPI.Query<RefRO<OrphanSoulsRequestRPC>>().WithAll<ReceiveRpcCommandRequest>().WithEntityAccess())
    {
      foreach (var (ghostInstance, souls) in SystemAPI.Query<RefRO<GhostInstance>, DynamicBuffer<SoulBufferElement>>())
      {
        if (ghostInstance.ValueRO.ghostId == request.ValueRO.GroupID)
        {
          var newSoulGroup = ecb.CreateEntity();
          ecb.AddBuffer<SoulBufferElement>(newSoulGroup);
          // Take caps the count: of 5 souls, Amount 3 marks three, 9 marks all five, and 0 or less
          // marks none.
          foreach (var soul in souls.Take(request.ValueRO.Amount))
          {
            ecb.AddComponent(soul.Soul, new ChangeSoulGroup { SoulGroupToMoveTo = newSoulGroup });
          }
        }
      }
      ecb.DestroyEntity(requestEntity);
    }

    ecb.Playback(EntityManager);
    ecb.Dispose();
  }
}
