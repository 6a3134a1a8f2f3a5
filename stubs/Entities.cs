// Stands in for Unity's Entities package; its World is the host, as both client and server.
using System.Reflection;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.NetCode;
using Unity.Physics;

namespace Unity.Entities;

public record struct Entity(int Index);

public record struct TimeData(double ElapsedTime);

public interface IComponentData;

public interface IBufferElementData;

public interface ICleanupComponentData : IComponentData;

public enum TransformUsageFlags
{
  Dynamic
}

public enum WorldSystemFilterFlags
{
  ClientSimulation,
  ServerSimulation
}

/// <summary>
/// The flags are ignored here, so World creates every system; Unity creates a system only in worlds
/// matching these flags.
/// </summary>
public class WorldSystemFilterAttribute(WorldSystemFilterFlags flags) : Attribute;

public class UpdateAfterAttribute(Type systemType) : Attribute
{
  public Type SystemType => systemType;
}

public struct RefRO<T>(object stored) where T : struct
{
  public ref readonly T ValueRO => ref Unsafe.Unbox<T>(stored);
}

public struct RefRW<T>(object stored) where T : struct
{
  public ref readonly T ValueRO => ref Unsafe.Unbox<T>(stored);
  public ref T ValueRW => ref Unsafe.Unbox<T>(stored);
}

public class DynamicBuffer<T> : List<T>
{
  public int Length => Count;
  public ref T ElementAt(int index) => ref System.Runtime.InteropServices.CollectionsMarshal.AsSpan(this)[index];
}

public interface ISystem
{
  void OnCreate(ref SystemState state);
  void OnUpdate(ref SystemState state);
}

public class SystemState
{
  public EntityManager EntityManager => World.Current.EntityManager;
  public World WorldUnmanaged => World.Current;
  /// <summary>
  /// Empty here, so systems update every frame; in Unity, a system requiring T skips updates while
  /// no entity has T.
  /// </summary>
  public void RequireForUpdate<T>()
  {
  }
}

public abstract class SystemBase : SystemState, ISystem
{
  protected virtual void OnCreate()
  {
  }
  protected abstract void OnUpdate();
  void ISystem.OnCreate(ref SystemState state) => OnCreate();
  void ISystem.OnUpdate(ref SystemState state) => OnUpdate();
}

public abstract class Baker<TAuthoring>
{
  internal Entity Entity;
  public abstract void Bake(TAuthoring authoring);
  public Entity GetEntity(TransformUsageFlags flags) => Entity;
  public void AddComponent<T>(Entity entity, T component) => SystemAPI.Manager.AddComponent(entity, component);
}

public class EntityManager
{
  static int lastIndex;
  internal Dictionary<Entity, Dictionary<Type, object>> Entities = new();
  internal Action<Action<EntityManager>> Do;

  public EntityManager() => Do = command => command(this);

  public Entity CreateEntity(params object[] components) => Create(manager => components);

  public Entity Instantiate(Entity prefab) => Create(manager => manager.Entities[prefab].Values.Select(RuntimeHelpers.GetObjectValue));

  Entity Create(Func<EntityManager, IEnumerable<object>> components)
  {
    var entity = new Entity(++lastIndex);
    Do(manager => manager.Entities[entity] = components(manager).ToDictionary(component => component.GetType()));
    return entity;
  }

  public void AddComponent<T>(Entity entity, T component = default) => Do(manager => manager.Entities[entity][component.GetType()] = component);
  /// <summary>
  /// Adds a missing component here, whereas Unity's SetComponent throws when the entity lacks it.
  /// </summary>
  public void SetComponent<T>(Entity entity, T component) => AddComponent(entity, component);
  public void RemoveComponent<T>(Entity entity) => Do(manager => manager.Entities[entity].Remove(typeof(T)));
  public void AddBuffer<T>(Entity entity) => AddComponent(entity, new DynamicBuffer<T>());
  public void AppendToBuffer<T>(Entity entity, T element) => Do(manager => manager.GetBuffer<T>(entity).Add(element));
  /// <summary>
  /// Drops the entity at once; Unity keeps an entity with cleanup components alive, holding only
  /// those, until they are removed.
  /// </summary>
  public void DestroyEntity(Entity entity) => Do(manager => manager.Entities.Remove(entity));
  public T GetComponentData<T>(Entity entity) => (T)Entities[entity][typeof(T)];
  public bool HasComponent<T>(Entity entity) => Entities[entity].ContainsKey(typeof(T));
  public DynamicBuffer<T> GetBuffer<T>(Entity entity) => GetComponentData<DynamicBuffer<T>>(entity);
  internal List<Entity> Matching(Type[] all, Type[] none) =>
    Entities.Keys.Where(entity => all.All(Entities[entity].ContainsKey) && !none.Any(Entities[entity].ContainsKey)).ToList();
}

public class EntityCommandBuffer : EntityManager
{
  List<Action<EntityManager>> commands = new();
  public EntityCommandBuffer(Allocator allocator) => Do = commands.Add;
  public void Playback(EntityManager manager) => commands.ForEach(command => command(manager));
  public void Dispose() => commands.Clear();
}

public static class SystemAPI
{
  internal static EntityManager Manager => World.Current.EntityManager;
  public static TimeData Time => World.Current.Time;
  public static bool HasBuffer<T>(Entity entity) => Manager.HasComponent<DynamicBuffer<T>>(entity);
  public static DynamicBuffer<T> GetBuffer<T>(Entity entity) => Manager.GetBuffer<T>(entity);
  public static T GetSingleton<T>() => Manager.GetComponentData<T>(Manager.Matching([typeof(T)], []).Single());
  public static QueryEnumerable<T1, (T1, Entity)> Query<T1>() => new([typeof(T1)], [], []);
  public static QueryEnumerable<(T1, T2), (T1, T2, Entity)> Query<T1, T2>() => new([typeof(T1), typeof(T2)], [], []);
  public static QueryEnumerable<(T1, T2, T3), (T1, T2, T3, Entity)> Query<T1, T2, T3>() => new([typeof(T1), typeof(T2), typeof(T3)], [], []);
}

public class QueryEnumerable<TItem, TWithEntity>(Type[] items, Type[] all, Type[] none) : List<TItem>(SystemAPI.Manager
  .Matching([.. all, .. items.Except([typeof(Entity)]).Select(item => item.IsValueType ? item.GetGenericArguments()[0] : item)], none)
  .Select(entity => items.Select(item => item == typeof(Entity) ? entity : item.IsValueType
    ? Activator.CreateInstance(item, SystemAPI.Manager.Entities[entity][item.GetGenericArguments()[0]])
    : SystemAPI.Manager.Entities[entity][item]).ToArray())
  .Select(values => (TItem)(values.Length == 1 ? values[0] : Activator.CreateInstance(typeof(TItem), values))))
{
  public QueryEnumerable<TItem, TWithEntity> WithAll<T>() => new(items, [.. all, typeof(T)], none);
  public QueryEnumerable<TItem, TWithEntity> WithNone<T>() => new(items, all, [.. none, typeof(T)]);
  public QueryEnumerable<TWithEntity, TWithEntity> WithEntityAccess() => new([.. items, typeof(Entity)], all, none);
}

public class World
{
  public static World Current;
  public EntityManager EntityManager = new();
  public TimeData Time;
  List<Action> systems = new();

  public World()
  {
    Current = this;
    EntityManager.CreateEntity(new PhysicsWorldSingleton());
    foreach (var type in GetType().Assembly.GetTypes().Where(type => !type.IsAbstract && typeof(ISystem).IsAssignableFrom(type)).OrderBy(Depth))
    {
      var system = (ISystem)Activator.CreateInstance(type);
      var state = new SystemState();
      system.OnCreate(ref state);
      systems.Add(() => system.OnUpdate(ref state));
    }
  }

  static int Depth(Type system) => system.GetCustomAttribute<UpdateAfterAttribute>() is { } after ? Depth(after.SystemType) + 1 : 0;

  public Entity Bake(UnityEngine.GameObject gameObject, params object[] components)
  {
    var entity = EntityManager.CreateEntity(components);
    foreach (var component in gameObject.Components)
    {
      foreach (var type in component.GetType().GetNestedTypes(BindingFlags.NonPublic).Where(typeof(Baker<>).MakeGenericType(component.GetType()).IsAssignableFrom))
      {
        var baker = (dynamic)Activator.CreateInstance(type, true);
        baker.Entity = entity;
        baker.Bake((dynamic)component);
      }
    }
    return entity;
  }

  public void Update()
  {
    Time.ElapsedTime += 1.0 / 60;
    systems.ForEach(update => update());
    // NetCode delivers an RPC to another world as a new entity. Here the same entity becomes a
    // received request after all systems ran, so receivers see it on the next update.
    foreach (var entity in EntityManager.Matching([typeof(SendRpcCommandRequest)], []))
    {
      EntityManager.RemoveComponent<SendRpcCommandRequest>(entity);
      EntityManager.AddComponent<ReceiveRpcCommandRequest>(entity);
    }
  }
}
