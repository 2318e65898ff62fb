/*
 * Checks EntityDB routing with Probe entities. It covers delivery by type, by name and by
 * broadcast; delayed and removed messages; messages held for entities that register later;
 * renaming; duplicate singletons; and the per-entity FSM. The constructor gives each test an empty
 * host, no pending messages and an EntityDB that has run one frame.
 */
using System.Collections.Generic;
using Calrano;
using UnityEngine;
using Xunit;

// the scripts keep their state in statics, so the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// An entity that records the messages it is given.
/// </summary>
public class Probe : BaseEntity
{
    public List<EntityMessage> m_received = new List<EntityMessage>();

    public override void DeliverMessage(EntityMessage msg, object data = null, float delay = 0)
    {
        m_received.Add(msg);
        // Passing the message on keeps BaseEntity's own handling, which the FSM test needs for
        // Activate and Deactivate.
        base.DeliverMessage(msg, data, delay);
    }

    public static Probe Make(string name, bool isSingleton = false)
    {
        Probe probe = new GameObject(name).AddComponent<Probe>();
        // This is set before InitializeEntity because registration is where a duplicate singleton
        // is destroyed.
        probe.m_isSingleton = isSingleton;
        probe.InitializeEntity();
        return probe;
    }
}

public class EntityDBTests
{
    public EntityDBTests()
    {
        // Statics outlive a test, so objects and pending messages are cleared before a new
        // EntityDB is made and started by one frame.
        Host.Clear();
        EntityDB.RemoveMessage(EntityMessage.ENTITYDB_EraseAllMessages);
        new GameObject("EntityDB").AddComponent<EntityDB>();
        Host.RunFrame(0.02f);
    }

    static void Wait(float seconds)
    {
        // Runs 0.02 s frames until their sum reaches seconds, about 20 frames for 0.4.
        for (float t = 0f; t < seconds; t += 0.02f)
            Host.RunFrame(0.02f);
    }

    [Fact]
    public void MessagesReachEntitiesByTypeByNameAndBroadcast()
    {
        Probe a = Probe.Make("a"), b = Probe.Make("b");

        EntityDB.SendMessage("Probe", string.Empty, EntityMessage.GENERIC_Show);
        EntityDB.SendMessage(string.Empty, "b", EntityMessage.GENERIC_Hide);
        EntityDB.SendMessage("Probe", "a", EntityMessage.GENERIC_Quit);
        EntityDB.SendMessage(EntityType.BROADCAST, string.Empty, EntityMessage.UI_Click);

        // No frame runs between sending and asserting, so an undelayed message to a registered
        // entity arrives at once. An empty name reaches every entity of the type, and an empty
        // type reaches the named entity.
        Assert.Equal(new[] { EntityMessage.GENERIC_Show, EntityMessage.GENERIC_Quit, EntityMessage.UI_Click }, a.m_received);
        Assert.Equal(new[] { EntityMessage.GENERIC_Show, EntityMessage.GENERIC_Hide, EntityMessage.UI_Click }, b.m_received);
    }

    [Fact]
    public void DelayedAndEarlyMessagesArriveLaterAndCanBeRemoved()
    {
        Probe a = Probe.Make("a");
        EntityDB.SendMessage("Probe", "a", EntityMessage.GENERIC_Show, null, 0.5f);
        EntityDB.SendMessage("Probe", "a", EntityMessage.GENERIC_Hide, null, 0.5f);
        EntityDB.RemoveMessage(EntityMessage.GENERIC_Hide, "Probe", "a");
        EntityDB.SendMessage("Probe", "late", EntityMessage.GENERIC_Quit);

        // At 0.4 s the 0.5 s message is not due yet. By 0.6 s it has arrived, and the removed Hide
        // never does.
        Wait(0.4f);
        Assert.Empty(a.m_received);
        Wait(0.2f);
        Assert.Equal(new[] { EntityMessage.GENERIC_Show }, a.m_received);

        // the message for "late" waits until it registers
        Wait(1f);
        Probe late = Probe.Make("late");
        Wait(0.2f);
        Assert.Equal(new[] { EntityMessage.GENERIC_Quit }, late.m_received);

        // one that never registers is given up after maxAttempts retries
        EntityDB.SendMessage("Probe", "never", EntityMessage.GENERIC_Quit);
        // Four seconds of waiting uses up the retries, so "never" gets nothing when it registers.
        Wait(4f);
        Probe never = Probe.Make("never");
        Wait(0.2f);
        Assert.Empty(never.m_received);
    }

    [Fact]
    public void RenamedEntityIsFoundUnderItsNewNameAndDuplicateSingletonIsDestroyed()
    {
        Probe a = Probe.Make("a", true);
        EntityDB.SetEntityName("Probe", "a", "b");
        Assert.Null(EntityDB.GetEntity("Probe", "a"));
        Assert.Same(a, EntityDB.GetEntity("Probe", "b"));
        Assert.Equal("b", a.gameObject.name);

        Probe duplicate = Probe.Make("c", true);
        // A destroyed object tests false, so this shows that the second singleton of the type was
        // destroyed although its name differs. The twin below shows the same for a matching name.
        Assert.False(duplicate);
        Assert.Null(EntityDB.GetEntity("Probe", "c"));
        Probe twin = Probe.Make("b", true);
        Assert.False(twin);
        Assert.Same(a, EntityDB.GetEntity("Probe", "b"));

        // destroying it removes it under the new name
        Object.Destroy(a.gameObject);
        // No frame runs after Destroy, yet the lookup under the new name already fails.
        Assert.Null(EntityDB.GetEntity("Probe", "b"));
    }

    [Fact]
    public void FSMKeepsCurrentAndPreviousAndMessagesActivateAndDeactivate()
    {
        Probe a = Probe.Make("a");
        Assert.Equal(EntityState.GENERIC_None, a.GetFSMState(EntityState._VRPOINTER_State));
        a.SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Out);
        // After the first set, Previous still holds GENERIC_None, the value before it.
        Assert.Equal(EntityState.GENERIC_None, a.GetFSMState(EntityState._VRPOINTER_State, FSMstate.Previous));
        a.SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Selected);
        Assert.Equal(EntityState.VRPOINTER_Selected, a.GetFSMState(EntityState._VRPOINTER_State));
        Assert.Equal(EntityState.VRPOINTER_Out, a.GetFSMState(EntityState._VRPOINTER_State, FSMstate.Previous));
        // EntityDB.GetState reads the Current value of the registered entity.
        Assert.Equal(EntityState.VRPOINTER_Selected, EntityDB.GetState("Probe", "a", EntityState._VRPOINTER_State));

        EntityDB.SendMessage("Probe", "a", EntityMessage.GENERIC_Activate);
        // Both flags change synchronously, with no frame in between.
        Assert.True(a.m_active && a.m_inputActive);
        EntityDB.SendMessage("Probe", "a", EntityMessage.GENERIC_Deactivate);
        Assert.False(a.m_active || a.m_inputActive);
    }
}
