/*
 * Moves each soul that carries a ChangeSoulGroup request from its current group to the requested
 * group, in server simulation worlds after OrphanSoulsServerSystem. For each such soul it removes
 * the soul from the old group's SoulBufferElement buffer, queues it onto the new group's buffer,
 * repoints SoulGroupMember and stamps SoulGroupWasChanged with the elapsed time. Buffer appends
 * and removal of the request go through one command buffer, which is played back after the loop.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;

[BurstCompile]
[WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation)]
[UpdateAfter(typeof(OrphanSoulsServerSystem))]
public partial class ChangeSoulGroupServerSystem : SystemBase
{
    protected override void OnCreate()
    {
        // The system only updates when at least one entity has a ChangeSoulGroup request.
        RequireForUpdate<ChangeSoulGroup>();
    }

    [BurstCompile]
    protected override void OnUpdate()
    {
        // Removing ChangeSoulGroup is a structural change, so it is queued here rather than done
        // during the query.
        var ecb = new EntityCommandBuffer(Allocator.Temp);

        foreach (var (changeSoulGroup, soulGroupMember, soulGroupWasChanged, entity) in
            SystemAPI.Query<
                RefRO<ChangeSoulGroup>,
                RefRW<SoulGroupMember>,
                RefRW<SoulGroupWasChanged>
                >()
                .WithEntityAccess()
            )
        {
            Entity soulGroupToMoveTo = changeSoulGroup.ValueRO.SoulGroupToMoveTo;
            Entity soulsCurrentGroup = soulGroupMember.ValueRO.MyGroup;

            // Both groups must own a soul buffer; otherwise the whole update stops with an
            // exception.
            if (!SystemAPI.HasBuffer<SoulBufferElement>(soulsCurrentGroup))
            {
                throw new System.Exception("Soul " + entity.ToString() + " wants to move from group " + soulsCurrentGroup.ToString() 
                    + " to group " + soulGroupToMoveTo.ToString() + " but it is not currently in a group with a buffer");
            }
            if (!SystemAPI.HasBuffer<SoulBufferElement>(soulGroupToMoveTo))
            {
                throw new System.Exception("Soul " + entity.ToString() + " wants to move from group " + soulsCurrentGroup.ToString()
                    + " to group " + soulGroupToMoveTo.ToString() + " but that group does not have a buffer");
            }

            DynamicBuffer<SoulBufferElement> oldGroupBuffer = SystemAPI.GetBuffer<SoulBufferElement>(soulsCurrentGroup);
            // Only the first matching entry is removed. If the soul is not listed, nothing is
            // removed, but the soul is still added to the new group.
            for (int i = 0; i < oldGroupBuffer.Length; i++)
            {
                if (oldGroupBuffer.ElementAt(i).Soul == entity)
                {
                    oldGroupBuffer.RemoveAt(i);
                    break;
                }
            }
            // The append is deferred, so the new group lists the soul only after playback. Moving
            // to the same group removes the soul and re-adds it at the end.
            ecb.AppendToBuffer(soulGroupToMoveTo, new SoulBufferElement { Soul = entity });
            soulGroupMember.ValueRW.MyGroup = soulGroupToMoveTo;
            soulGroupWasChanged.ValueRW.WasChangedAt = SystemAPI.Time.ElapsedTime;
            // Dropping the request makes each move happen once.
            ecb.RemoveComponent<ChangeSoulGroup>(entity);

        }

        ecb.Playback(EntityManager);
        ecb.Dispose();
    }
}
