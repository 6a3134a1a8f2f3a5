// Stands in for Unity's NetCode package.
using Unity.Entities;

namespace Unity.NetCode;

public class GhostComponentAttribute : Attribute;

/// <summary>
/// Unlike NetCode's attribute, this one takes no settings such as Quantization.
/// </summary>
public class GhostFieldAttribute : Attribute;

public interface IRpcCommand : IComponentData;

public interface IInputComponentData : IComponentData;

public struct GhostInstance : IComponentData
{
  public int ghostId;
}

public struct GhostOwnerIsLocal : IComponentData;

public struct SendRpcCommandRequest : IComponentData;

public struct ReceiveRpcCommandRequest : IComponentData;
