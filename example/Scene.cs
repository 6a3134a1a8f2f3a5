/*
 * Builds a two-player world and prints its state as text. The constructor gives each player a
 * nickname label, a ghost soul group of five souls that point back at it, and a baked player
 * entity. Only player 0 attacks and is local. It then adds a hit VFX prefab. Run steps the world,
 * but its queries read World.Current, which is the most recently constructed World.
 */
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.Physics;
using Unity.Transforms;
using UnityEngine;

public class Scene
{
  public World World = new();
  public Entity[] SoulGroups = new Entity[2];
  /// <summary>
  /// AddComponent runs Awake here, which points UIManager.Instance at this scene's UI.
  /// </summary>
  public UIManager UI = new GameObject().AddComponent<UIManager>();

  public Scene(params string[] nicknames)
  {
    var manager = World.EntityManager;
    UI.PlayerNicknameLabels = new SetText[2];
    for (int i = 0; i < 2; i++)
    {
      var label = new GameObject();
      label.AddComponent<TextMesh>();
      UI.PlayerNicknameLabels[i] = label.AddComponent<SetText>();
      var authoring = new GameObject().AddComponent<PlayerDataAuthoring>();
      (authoring.PlayerNumber, authoring.PlayerNickname) = (i, nicknames.ElementAtOrDefault(i));
      // Group ghost ids 10 and 11 stay clear of the players' 0 and 1.
      var soulGroup = SoulGroups[i] = manager.CreateEntity(new GhostInstance { ghostId = 10 + i }, new DynamicBuffer<SoulBufferElement>());
      for (int s = 0; s < 5; s++)
      {
        manager.AppendToBuffer(soulGroup, new SoulBufferElement { Soul = manager.CreateEntity(new SoulGroupMember { MyGroup = soulGroup }, new SoulGroupWasChanged()) });
      }
      // Players sit at z = 0 and z = 2, with BelongsTo 1 for overlap queries.
      World.Bake(authoring.gameObject, [new GhostInstance { ghostId = i }, new PlayerSoulGroup { MySoulGroup = soulGroup },
        new LocalTransform { Position = new(0f, 0f, 2f * i), Rotation = quaternion.identity }, new CollisionFilter { BelongsTo = 1u },
        .. i == 0 ? new object[] { new PlayerInput { IsAttacking = true, ClientCameraRotation = quaternion.identity }, new GhostOwnerIsLocal() } : []]);
    }
    manager.CreateEntity(new VFXPrefabs { HitVFXPrefabEntity = manager.CreateEntity(new LocalTransform()) });
  }

  public string Run(int frames)
  {
    while (frames-- > 0)
    {
      World.Update();
    }
    return $"""
      Baked: {Join(SystemAPI.Query<RefRO<PlayerData>>().Select(player => player.ValueRO.PlayerNickname))}
      Over the players: {Join(SystemAPI.Query<PresentationGameObjectCleanup>().Select(player => player.Instance.GetComponent<TextMesh>().text))}
      In the UI: {Join(UI.PlayerNicknameLabels.Select(label => label.GetComponent<TextMesh>().text))}
      Knockbacks: {Join(SystemAPI.Query<RefRO<ApplyKnockbackToPlayerRequestRPC>>().WithAll<ReceiveRpcCommandRequest>()
        .Select(knockback => $"ghost {knockback.ValueRO.PlayerGhostID} by {knockback.ValueRO.KnockbackDirection * knockback.ValueRO.Strength}"))}
      Souls/pointing: {Join(SystemAPI.Query<DynamicBuffer<SoulBufferElement>>().WithEntityAccess()
        .Select(group => $"{group.Item1.Length}/{SystemAPI.Query<RefRO<SoulGroupMember>>().Count(soul => soul.ValueRO.MyGroup == group.Item2)}"))}
      VFX prefab and hits at: {Join(SystemAPI.Query<RefRO<LocalTransform>>().WithNone<PlayerData>().Select(vfx => vfx.ValueRO.Position))}
      """;
  }

  static string Join<T>(IEnumerable<T> values) => string.Join(", ", values);
}
