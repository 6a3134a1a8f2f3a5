/*
 * Once per player entity, writes the nickname into the presentation object's SetText component, if
 * present, and passes it with the player number to UIManager.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;

[BurstCompile]
[WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
[UpdateAfter(typeof(PresentationGameObjectSystem))]
public partial class SetPlayerNicknameSystem : SystemBase
{
  protected override void OnUpdate()
  {
    var ecb = new EntityCommandBuffer(Allocator.Temp);
    foreach (var (playerData, prefabInstance, entity) in SystemAPI.Query<RefRO<PlayerData>, PresentationGameObjectCleanup>().WithNone<PlayerNicknameSet>().WithEntityAccess())
    {
      if (prefabInstance.Instance.GetComponent<SetText>() != null)
      {
        prefabInstance.Instance.GetComponent<SetText>().Set(playerData.ValueRO.PlayerNickname.ToString());
      }

      UIManager.Instance.SetPlayerNickname(playerData.ValueRO.PlayerNumber, playerData.ValueRO.PlayerNickname);
      // The PlayerNicknameSet tag excludes this entity from the query on later updates, so the
      // nickname is set only once.
      ecb.AddComponent<PlayerNicknameSet>(entity);
    }

    ecb.Playback(EntityManager);
    ecb.Dispose();
  }
}
