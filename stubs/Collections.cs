// Stands in for Unity's Collections package.
namespace Unity.Collections;

public enum Allocator
{
  Temp
}

/// <summary>
/// Ignores its allocator; Unity's NativeList uses native memory.
/// </summary>
public class NativeList<T>(Allocator allocator) : List<T>
{
  public void Dispose() => Clear();
}

public struct FixedString64Bytes
{
  string value;
  public static implicit operator FixedString64Bytes(string text) =>
    System.Text.Encoding.UTF8.GetByteCount(text) <= 61 ? new() { value = text } : throw new ArgumentException(text);
  public override string ToString() => value ?? "";
}
