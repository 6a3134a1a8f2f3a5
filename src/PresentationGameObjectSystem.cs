/*
 * On the client, gives each player entity one GameObject with a TextMesh and a SetText, kept in a
 * PresentationGameObjectCleanup. WithNone skips players that already have one.
 */
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

public class PresentationGameObjectCleanup : ICleanupComponentData
{
  public GameObject Instance;
}

[WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
public partial class PresentationGameObjectSystem : SystemBase
{
  protected override void OnUpdate()
  {
    var ecb = new EntityCommandBuffer(Allocator.Temp);
    foreach (var (playerData, entity) in SystemAPI.Query<RefRO<PlayerData>>().WithNone<PresentationGameObjectCleanup>().WithEntityAccess())
    {
      var instance = new GameObject();
      instance.AddComponent<TextMesh>();
      instance.AddComponent<SetText>();
      // Recorded for playback, since adding a component inside the query's foreach is a structural
      // change.
      ecb.AddComponent(entity, new PresentationGameObjectCleanup { Instance = instance });
    }

    ecb.Playback(EntityManager);
    ecb.Dispose();
  }
}
