/*
 * Awake stores the newest UIManager in Instance, and SetPlayerNickname writes a nickname to the
 * label indexed by player number.
 */
using Unity.Collections;
using UnityEngine;

public class UIManager : MonoBehaviour
{
  public static UIManager Instance;
  public SetText[] PlayerNicknameLabels;

  void Awake() => Instance = this;

  public void SetPlayerNickname(int playerNumber, FixedString64Bytes nickname) => PlayerNicknameLabels[playerNumber].Set(nickname.ToString());
}
