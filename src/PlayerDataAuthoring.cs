/*
 * Bakes inspector-set player values on a GameObject into a PlayerData component on a dynamic
 * entity, putting in a default nickname when none is set.
 */
using Unity.Entities;
using UnityEngine;
using Unity.Mathematics;
using Unity.Collections;

public class PlayerDataAuthoring : MonoBehaviour
{
    [Header("Player")]
    public int PlayerNumber;
    public PlayerAbility MyAbility;
    public Color MyColour;
    public string PlayerNickname;
    


    class PlayerDataBaker : Baker<PlayerDataAuthoring>
    {

        public override void Bake(PlayerDataAuthoring authoring)
        {
            // Dynamic usage gives the entity a transform it can move at runtime.
            var entity = GetEntity(TransformUsageFlags.Dynamic);


            FixedString64Bytes fixedName = new FixedString64Bytes();

            // Only null triggers the default; an empty string is copied through as-is.
            if (authoring.PlayerNickname == null)
            {
                fixedName = "Noob";
            }
            else
            {
                fixedName = authoring.PlayerNickname;
            }
          
            AddComponent(entity, new PlayerData
            {
                
                PlayerNumber = authoring.PlayerNumber,
                MyAbility = authoring.MyAbility,

                MyColour = authoring.MyColour,

                PlayerNickname = fixedName,

            });
        }
    }
}
