/*
 * Per-player ECS component; GhostField marks each field for NetCode replication to clients.
 */
using Unity.NetCode;
using Unity.Entities;
using Unity.Collections;
using UnityEngine;


[GhostComponent()]
public struct PlayerData : IComponentData
{
    [GhostField] public int PlayerNumber;
    [GhostField] public PlayerAbility MyAbility;
    [GhostField] public Color MyColour;
    [GhostField] public FixedString64Bytes PlayerNickname;
    
}
