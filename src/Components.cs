/*
 * Declares ECS components: a soul group lists its souls in a SoulBufferElement buffer, each soul
 * points back through SoulGroupMember, and ChangeSoulGroup names a soul's next group.
 */
using Unity.Entities;

public enum PlayerAbility
{
}

public enum RRVFX
{
  ScytheSlash
}

public struct PlayerNicknameSet : IComponentData
{
}

public struct PlayerSoulGroup : IComponentData
{
  public Entity MySoulGroup;
}

public struct SoulBufferElement : IBufferElementData
{
  public Entity Soul;
}

public struct SoulGroupMember : IComponentData
{
  public Entity MyGroup;
}

public struct SoulGroupWasChanged : IComponentData
{
  public double WasChangedAt;
}

public struct ChangeSoulGroup : IComponentData
{
  public Entity SoulGroupToMoveTo;
}

public struct VFXPrefabs : IComponentData
{
  public Entity HitVFXPrefabEntity;
}
