/*
 * Writes text into the TextMesh on its GameObject, looking it up anew on every call.
 */
using UnityEngine;

public class SetText : MonoBehaviour
{
  public void Set(string text) => GetComponent<TextMesh>().text = text;
}
