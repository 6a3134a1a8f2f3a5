// Stands in for Unity's GameObject and components.
using System.Reflection;

namespace UnityEngine;

public class GameObject
{
  internal List<Component> Components = new();

  public T AddComponent<T>() where T : Component, new()
  {
    var component = new T { gameObject = this };
    Components.Add(component);
    // Misses a public Awake, whereas Unity calls Awake whatever its access.
    typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
    return component;
  }

  public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
}

public class Component
{
  public GameObject gameObject;

  public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component;

public class TextMesh : Component
{
  public string text;
}

public struct Color;

public class HeaderAttribute(string header) : Attribute;
